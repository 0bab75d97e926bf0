/*
 * Tests the event lists and their paging, search, the event detail page (likes, going with a
 * calendar entry, comments, attendees), cancelling an event, notifications and app links. Most
 * tests first seed events, attendance, comments or groups as other users through the server's API
 * (Other, NewEvent, Going, Cancel). They then sign in the app's user with Me and launch the app
 * with Start. Run drives the UI and returns the screen and alert text, which is asserted along
 * with the server state read through Api. Rows counts the rows of a named list in that text, which
 * the paging tests use to check a 20-row first page and more rows after a further "screen".
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValleRo.Tests
{
    /// <summary>Discover and search events, event details (like, going, comments, attendees), cancel an event, notifications, app links.</summary>
    public class EventDetailTests : AppTest
    {
        /// <summary>Another user of the app (5 interests, Austin); returns the token.</summary>
        string Other(string name)
        {
            // NewUser hands back the token through its out parameter; its return value is the
            // email, which the sign-out test uses.
            Server.NewUser(name, "secret12", true, true, out var token);
            return token;
        }

        /// <summary>The app's own user (signed in at start); returns the token.</summary>
        string Me(string name = "Ann")
        {
            // SignedInUser prepares the named user as the one the app signs in at start, and
            // StoredToken then reads that user's token.
            SignedInUser(name);
            return StoredToken();
        }

        /// <summary>
        /// The numeric user id, needed when another user adds this one to a group.
        /// </summary>
        int IdOf(string token) => (int)Api("GET", "/api/detailsuser/", null, token)["response"][0]["id"];

        /// <summary>Creates a public event (interest Football) starting in an hour or as told, through the server's API; returns its id.</summary>
        int NewEvent(string token, string name, int limit = 10, double hours = 1)
        {
            // The time is UTC with its seconds zeroed and "+00:00" appended, so hours 0.1 gives a
            // start about six minutes from now.
            var start = DateTime.UtcNow.AddHours(hours);
            var reply = Api("POST", "/api/event/", new
            {
                name, image = "", city = "Austin", state = "TX", country = "United States", event_location = "Hall, Austin, TX, United States",
                organizer = "", event_start_date_time = start.ToString("yyyy-MM-dd HH:mm:00") + "+00:00",
                event_end_date_time = start.AddHours(2).ToString("yyyy-MM-dd HH:mm:00") + "+00:00", description = "About " + name,
                rsvp_limit = limit.ToString(), is_public = true, groups = new object[0], interests = new[] { new { activity_id = 101 } }
            }, token);
            Assert.Equal(200, (int)reply["status"]);
            return (int)reply["response"]["id"];
        }

        /// <summary>
        /// Marks the token's user as going to the event with status 2.
        /// </summary>
        void Going(string token, int eventId) => Api("PUT", "/api/attendeventconfirmation/" + eventId + "/", new { status = 2 }, token);

        void Cancel(string token, int eventId, string reason) => Api("PUT", "/api/cancelevent/" + eventId + "/", new { comment = reason }, token);

        /// <summary>The number of rows of the named list on the last screen in the text.</summary>
        static int Rows(string text, string list)
        {
            // For example, a screen whose last "listEvents ..." line is followed by "  1. A", "
            // 2. B" and then another line gives 2.
            var lines = text.Split('\n');
            // FindLastIndex picks the latest dump when the text holds several screens. If there is
            // no header, i is -1 and the count stays 0.
            var i = Array.FindLastIndex(lines, l => l.StartsWith(list + " "));
            var n = 0;
            while (i >= 0 && ++i < lines.Length && Regex.IsMatch(lines[i], @"^  \d+\. ")) n++;
            return n;
        }

        /// <summary>Opens the event from the search page, as a user finds it.</summary>
        string OpenBySearch(string name) => Run("tap search.png", "type txtUser " + name.Substring(0, name.Length - 1), "tap " + name, "screen");

        // ---- 1. event lists --------------------------------------------------------------------------

        [Fact]
        public void Discover_shows_similar_interest_groups_then_recommended_events()
        {
            var name = Unique("Disco");
            NewEvent(Other("Olga"), name, hours: 0.1); // sooner than the other tests' events: on the first page
            Me();
            Start();
            // Before Recommended is tapped, Discover lists groups with the Football interest and
            // their member counts.
            Assert.Matches(@"\n  \d+\. Football \| \d+ members", Run("screen"));
            Run("tap Recommended");
            var screen = ScreenUntil(name);
            Assert.Contains("lblHeading2 ExtendedLabel: Discover Events", screen);
            Assert.Contains(name, screen);
        }

        [Fact]
        public void Recommended_with_no_event_for_my_interests_shows_the_empty_text()
        {
            // This user is created with its first flag false, and its interests are then set to
            // the last five activities of the catalogue.
            Server.NewUser("Ann", "secret12", false, true, out var token);
            var last = Api("GET", "/api/getinterests/", null, token)["response"].SelectMany(i => i["interest_activity"]).Reverse().Take(5);
            Api("POST", "/api/setuserinterests/", new { interests = last.Select(a => new { activity = (int)a["id"] }) }, token);
            // Writing the token into the settings file named by VALLERO_SETTINGS_FILE makes the
            // app start signed in as this user.
            File.WriteAllText(Environment.GetEnvironmentVariable("VALLERO_SETTINGS_FILE"), "{\"CustomUserAccessToken\":\"" + token + "\"}");
            Start();
            var screen = Run("tap Recommended", "screen");
            Assert.Contains("Currently we do not have any", screen);
            Assert.Contains("recommended events for the selected", screen);
        }

        [Fact]
        public void Create_tab_lists_all_events_a_page_at_a_time()
        {
            var olga = Other("Olga");
            // Twenty-one events are one more than a first page of twenty.
            for (int i = 0; i < 21; i++) NewEvent(olga, Unique("Page"));
            Me();
            Start();
            var first = Run("tap Create", "screen");
            Assert.Contains("lblHeading2 ExtendedLabel: Browse All Events", first);
            Assert.Equal(20, Rows(first, "listEvents"));
            // A second screen dump loads the next page. The count is only required to exceed 20,
            // since events from other tests may also be listed.
            Assert.True(Rows(Run("screen"), "listEvents") > 20);
        }

        /// <summary>Saves five hours of free time from now, for one interest, through the server's API.</summary>
        void FreeTime(string token) => Api("POST", "/api/setfreetime/", new
        {
            start_date_time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:00") + "+00:00",
            end_date_time = DateTime.UtcNow.AddHours(5).ToString("yyyy-MM-dd HH:mm:00") + "+00:00",
            interests = new[] { new { activity_id = 101 } }
        }, token);

        /// <summary>
        /// The helper's five-hour window from now holds the event starting in 0.1 hours, so the
        /// event shows on the free time tab.
        /// </summary>
        [Fact]
        public void Free_time_tab_lists_events_in_my_free_time()
        {
            var name = Unique("Free");
            NewEvent(Other("Olga"), name, hours: 0.1);
            var token = Me();
            FreeTime(token);
            Start();
            Run("tap Create", "tap \"Free Time\"");
            var screen = ScreenUntil(name);
            Assert.Contains("btnFreeTime ExtendedButton: Change Free Time", screen);
            Assert.Contains(name, screen);
        }

        [Fact]
        public void After_an_account_with_free_time_signs_out_the_next_one_can_set_its_free_time()
        {
            var token = Me();
            FreeTime(token);
            // A second account is created here and then signed in through the UI after signing
            // out.
            var email = Server.NewUser("Bea", "secret12", true, true, out _);
            Start();
            Run("tap Profile", "tap Settings", "tap \"Sign Out\"", "tap Sign In", "type Email " + email, "type txtPassword secret12", "tap Login");
            // The new account must see "Set Free Time", which shows it did not take over the
            // previous account's free time.
            Assert.Contains("btnFreeTime ExtendedButton: Set Free Time", Run("tap Create", "tap \"Free Time\"", "screen"));
            Assert.Contains("== ManageInterestPage", Run("tap btnFreeTime", "tap Interests", "screen"));
        }

        [Fact]
        public void Free_time_tab_without_free_time_asks_to_set_it()
        {
            Me();
            Start();
            var screen = Run("tap Create", "tap \"Free Time\"", "screen");
            Assert.Contains("You don't have any Free Time", screen);
            Assert.Contains("btnFreeTime ExtendedButton: Set Free Time", screen);
            Assert.Equal(0, Rows(screen, "listEvents"));
        }

        [Fact]
        public void The_bell_lights_when_the_notification_count_changed_and_dims_once_opened()
        {
            var olga = Other("Olga");
            var eventId = NewEvent(olga, Unique("Bell"));
            // The app user goes to the other user's event, so cancelling it creates a notification
            // for that user.
            Going(Me(), eventId);
            Start();
            Assert.Contains("Image: notification.png", Run("screen"));
            Cancel(olga, eventId, "Rain");
            // The bell is checked again after the Create and Discover taps move the app off its
            // start screen.
            Assert.Contains("Image: notificationsActive.png", Run("tap Create", "tap Discover", "screen"));
            Assert.Contains("== NotificationsPage", Run("tap notificationsActive.png", "screen"));
            Assert.Contains("Image: notification.png", Run("back", "screen"));
        }

        // ---- 2. search -------------------------------------------------------------------------------

        [Fact]
        public void Search_lists_matching_events_a_page_at_a_time_and_opens_one()
        {
            var term = Unique("Srch");
            var olga = Other("Olga");
            // Names are the term, "n" and an index, so only these 21 events match the search.
            for (int i = 0; i < 21; i++) NewEvent(olga, term + "n" + i);
            Me();
            Start();
            // All but the last character of the term is typed.
            var first = Run("tap search.png", "type txtUser " + term.Substring(0, term.Length - 1), "screen");
            Assert.Equal(20, Rows(first, "listEvents"));
            Assert.Equal(21, Rows(Run("screen"), "listEvents"));
            Assert.Contains("lblEventName Label: " + term + "n7", Run("tap " + term + "n7", "screen"));
        }

        [Fact]
        public void Search_needs_three_characters_and_says_when_nothing_matches()
        {
            Me();
            Start();
            // Two characters must show neither a list nor the empty text.
            var screen = Run("tap search.png", "type txtUser zq", "screen");
            Assert.DoesNotContain("listEvents", screen);
            Assert.DoesNotContain("No events found", screen);
            Assert.Contains("Label: No events found", Run("type txtUser " + Unique("Nothing"), "screen"));
        }

        // ---- 3. event details ------------------------------------------------------------------------

        [Fact]
        public void Like_and_unlike_an_event_with_its_count()
        {
            var name = Unique("Like");
            var eventId = NewEvent(Other("Olga"), name);
            var token = Me();
            Start();
            // The trailing "\n" keeps "Label: Like" from matching the start of "Label: Liked".
            Assert.Contains("Label: Like\n", OpenBySearch(name));
            var liked = Run("tap Like", "screen");
            Assert.Contains("Label: Liked\nLabel: 1 like\n", liked);
            // The count is also read back from the server after each tap.
            Assert.Equal(1, (int)Api("GET", "/api/detailsevent/" + eventId + "/", null, token)["response"][0]["likes_count"]);
            Assert.Contains("Label: Like\nLabel: 0 likes\n", Run("tap Liked", "screen"));
            Assert.Equal(0, (int)Api("GET", "/api/detailsevent/" + eventId + "/", null, token)["response"][0]["likes_count"]);
        }

        /// <summary>Whether the calendar stand-in holds an entry of that name in the app's "Veib" calendar.</summary>
        static bool InCalendar(string name) => Task.Run(async () =>
        {
            // Task.Run with Result blocks on the async calendar API. The result is false if no
            // calendar named "Veib" exists, and the search covers yesterday to two days ahead.
            var calendars = Plugin.Calendars.CrossCalendars.Current;
            var veib = (await calendars.GetCalendarsAsync()).FirstOrDefault(c => c.Name == "Veib");
            return veib != null && (await calendars.GetEventsAsync(veib, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(2))).Any(e => e.Name == name);
        }).Result;

        [Fact]
        public void Going_adds_the_event_to_the_calendar_and_not_going_removes_it()
        {
            var name = Unique("Go");
            NewEvent(Other("Olga"), name);
            Me();
            Start();
            Assert.Contains("Button: I'm Going", OpenBySearch(name));
            // The first OK confirms going, and the second answers the add-to-calendar question.
            var going = Run("tap \"I'm Going\"", "answer OK", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Are you sure you are going on this event?", going);
            // Assert.Single requires the calendar question to appear exactly once.
            Assert.Single(Regex.Matches(going, "Do you want to add this event to your calendar"));
            Assert.Contains("Button: I'm Not Going", going);
            Assert.Contains("lblGoing Label: 1", going);
            Assert.True(InCalendar(name));
            var notGoing = Run("tap \"I'm Not Going\"", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Are you sure you won't be attending the event?", notGoing);
            Assert.Contains("Button: I'm Going", notGoing);
            Assert.Contains("lblGoing Label: 0", notGoing);
            Assert.False(InCalendar(name));
        }

        [Fact]
        public void Going_to_an_event_that_filled_meanwhile_says_capacity_is_full()
        {
            var name = Unique("Full");
            var eventId = NewEvent(Other("Olga"), name, limit: 1);
            Me();
            Start();
            OpenBySearch(name);
            // Another user takes the only place after the app has already shown the event, so the
            // app's view is out of date when Going is tapped.
            Going(Other("Bob"), eventId);
            var screen = Run("tap \"I'm Going\"", "answer OK", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Event capacity is full.", screen);
            Assert.DoesNotContain("I'm Going", screen.Substring(screen.LastIndexOf("== EventDetailPage")));
        }

        [Fact]
        public void A_posted_comment_shows_as_the_latest()
        {
            var name = Unique("Post");
            NewEvent(Other("Olga"), name);
            Me();
            Start();
            OpenBySearch(name);
            // After posting, the new comment shows with the app user's name and the editor is back
            // to its placeholder.
            var screen = Run("type editorComment Count me in", "tap Post", "answer OK", "screen");
            Assert.Contains("ALERT Alert: Comment posted successfully", screen);
            Assert.Contains("lblCommenterName Label: Ann Tester", screen);
            Assert.Contains("lblCommentText Label: Count me in", screen);
            Assert.Contains("editorComment Editor: (Write a comment)", screen);
        }

        [Fact]
        public void An_empty_comment_is_not_posted()
        {
            var name = Unique("Empty");
            NewEvent(Other("Olga"), name);
            Me();
            Start();
            OpenBySearch(name);
            Assert.Contains("ALERT Alert: Please enter your comment first", Run("tap Post"));
        }

        [Fact]
        public void All_comments_list_lets_me_edit_and_delete_only_my_own()
        {
            var name = Unique("Talk");
            var eventId = NewEvent(Other("Olga"), name);
            // Another user's comment, added through the API, must show in the list without Edit or
            // Delete.
            Api("POST", "/api/seteventcomment/", new { event_id = eventId, comment_text = "From Bob" }, Other("Bob"));
            var token = Me();
            Start();
            OpenBySearch(name);
            Run("type editorComment Mine", "tap Post", "answer OK");
            var list = Run("tap \"See All Comments\"", "screen");
            Assert.Matches(@"1\. Ann Tester \| [^|]+ \| Mine \| Edit \| Delete\n", list);
            Assert.Matches(@"2\. Bob Tester \| [^|]+ \| From Bob\n", list);
            var edited = Run("tap Edit", "type editorCommentTextEditPopup Mine, edited", "tap Save", "screen");
            Assert.Contains("| Mine, edited | Edit | Delete", edited);
            // Deleting shows no alert, and the server keeps just the other user's comment.
            var deleted = Run("tap Delete", "tap btnDeletePopup", "screen");
            Assert.DoesNotContain("ALERT", deleted);
            Assert.Contains("1. Bob Tester", deleted);
            Assert.DoesNotContain("Mine", deleted);
            Assert.Single(Api("GET", "/api/geteventcomments/" + eventId + "/?page=1", null, token)["response"]);
        }

        [Fact]
        public void All_attendees_are_listed_with_their_place_and_interests()
        {
            var name = Unique("Crowd");
            var eventId = NewEvent(Other("Olga"), name);
            Going(Other("Bob"), eventId);
            Going(Other("Cleo"), eventId);
            Me();
            Start();
            // Two other users were marked going, and both show in the list with their place and
            // interests.
            Assert.Contains("lblGoingUsers Label: 2 Going", OpenBySearch(name));
            var screen = Run("tap \"See All Going\"", "screen");
            Assert.Contains("1. Bob Tester | Austin, Texas, United States | Football, Basketball, Tennis", screen);
            Assert.Contains("2. Cleo Tester | Austin, Texas, United States | Football, Basketball, Tennis", screen);
        }

        // ---- 4. cancel an event ----------------------------------------------------------------------

        [Fact]
        public void Cancelling_my_event_with_a_reason_removes_it_and_tells_the_attendees()
        {
            var name = Unique("Mine");
            // Me("Olga") makes the app's own user the organizer of the event, which starts 50
            // hours ahead.
            var token = Me("Olga");
            var eventId = NewEvent(token, name, hours: 50);
            var bob = Other("Bob");
            Going(bob, eventId);
            Start();
            Assert.Contains(name, Run("tap Profile", "tap \"My Events\"", "screen"));
            // Tapping X on the My Events row asks for confirmation, and Yes then asks for a
            // reason.
            Assert.Contains("Label: Are you sure you want to cancel this event?", Run("tap X", "screen"));
            Assert.Contains("Label: Reason to cancel", Run("tap Yes", "screen"));
            var done = Run("type editorCommentTextReasonToCancel Venue flooded", "tap OK", "answer Ok");
            Assert.Contains("ALERT Event Cancelled!", done);
            Assert.DoesNotContain(name, Run("tap \"My Events\"", "screen"));
            // The reason is stored, and the attendee gets an "Event Cancel" notification that
            // carries the event id.
            Assert.Equal("Venue flooded", (string)Api("GET", "/api/canceleventdetails/" + eventId + "/", null, token)["response"][0]["comment"]);
            var told = Api("GET", "/api/notifications/?page=1", null, bob)["response"];
            Assert.Contains(told, n => (string)n["title"] == "Event Cancel" && (int)n["event_id"] == eventId);
        }

        [Fact]
        public void Cancelling_needs_a_reason()
        {
            var name = Unique("Keep");
            var token = Me("Olga");
            var eventId = NewEvent(token, name, hours: 50);
            Start();
            // Tapping OK with no reason gives an alert, and the server still has the event not
            // cancelled.
            var screen = Run("tap Profile", "tap \"My Events\"", "tap X", "tap Yes", "tap OK");
            Assert.Contains("ALERT Alert: Please Mention Reason.", screen);
            Assert.False((bool)Api("GET", "/api/detailsevent/" + eventId + "/", null, token)["response"][0]["is_cancelled"]);
        }

        // ---- 5. notifications ------------------------------------------------------------------------

        [Fact]
        public void Notifications_open_the_invited_event_the_cancelled_event_and_the_group()
        {
            var olga = Other("Olga");
            var eventId = NewEvent(olga, Unique("Gone"));
            var token = Me();
            Going(token, eventId);
            Cancel(olga, eventId, "Speaker ill");
            var group = Unique("Club");
            // The other user creates a group with the app user as a member, which yields the "New
            // Group" notification.
            var groupId = (int)Api("POST", "/api/group/", new { name = group, group_type = 0, image = "", interests = new[] { new { activity_id = 101 } }, groupusers = new[] { new { user_id = IdOf(token) } } }, olga)["response"]["id"];
            var picnic = Unique("Picnic");
            var invitedId = NewEvent(olga, picnic);
            // Adding the group to the event through updateevent yields the "Event Invite"
            // notification.
            Api("PUT", "/api/updateevent/" + invitedId + "/", new { groups = new[] { new { attendeegroup_id = groupId } } }, olga);
            Start();
            var list = Run("tap notification.png", "screen");
            // The list shows the notifications newest first: the invite, then the group, then the
            // cancellation.
            Assert.Contains("1. Event Invite | Olga Tester invited you to " + picnic, list);
            Assert.Contains("2. New Group | Olga Tester added you to the group " + group, list);
            Assert.Contains("3. Event Cancel", list);
            var invited = Run("tap \"Event Invite\"", "screen");
            Assert.Contains("== EventDetailPage", invited);
            Assert.Contains("lblEventName Label: " + picnic, invited);
            Assert.Contains("== NotificationsPage", Run("tap Back", "screen"));
            var cancelled = Run("tap \"Event Cancel\"", "screen");
            Assert.Contains("== CancelledEventDetailPage", cancelled);
            Assert.Contains("lblReasonToCancel Label: Speaker ill", cancelled);
            Assert.DoesNotContain("ERROR", cancelled);
            // Back from the cancelled event's page returns to MainPage, so notifications are
            // opened again to reach the group.
            Assert.Contains("== MainPage", Run("tap Back", "screen"));
            var groupPage = Run("tap notification.png", "tap \"New Group\"", "screen");
            Assert.Contains("== GroupDetailPage", groupPage);
            Assert.Contains(group, groupPage);
        }

        [Fact]
        public void Notifications_load_a_page_at_a_time()
        {
            var olga = Other("Olga");
            var token = Me();
            var me = IdOf(token);
            // Each of the 21 groups adds the app user, giving one notification per group, one more
            // than a page.
            for (int i = 0; i < 21; i++)
                Api("POST", "/api/group/", new { name = Unique("Grp"), group_type = 0, image = "", interests = new[] { new { activity_id = 101 } }, groupusers = new[] { new { user_id = me } } }, olga);
            Start();
            Assert.Equal(20, Rows(Run("tap notification.png", "screen"), "listNotifications"));
            Assert.Equal(21, Rows(Run("screen"), "listNotifications"));
        }

        [Fact]
        public void No_notifications_shows_the_empty_text()
        {
            Me();
            Start();
            Assert.Contains("Label: No notifications", Run("tap notification.png", "screen"));
        }

        // ---- 6. app links ----------------------------------------------------------------------------

        [Fact]
        public void An_app_link_opens_the_event()
        {
            var name = Unique("Link");
            var eventId = NewEvent(Other("Olga"), name);
            Me();
            Start();
            // A link to the Event path with the event's id opens that event's detail page.
            var screen = Run("link http://www.app.example/Event/" + eventId, "screen");
            Assert.Contains("== EventDetailPage", screen);
            Assert.Contains("lblEventName Label: " + name, screen);
        }

        [Fact]
        public void An_app_link_without_an_event_id_is_ignored()
        {
            Me();
            Start();
            // The same link without an id must raise no error and leave the app on MainPage.
            var screen = Run("link http://www.app.example/Event", "screen");
            Assert.DoesNotContain("ERROR", screen);
            Assert.Contains("== MainPage", screen);
        }

        [Fact]
        public void A_cancelled_event_opened_by_the_main_page_is_not_reopened_on_return()
        {
            var olga = Other("Olga");
            var eventId = NewEvent(olga, Unique("Once"));
            Cancel(olga, eventId, "Moved");
            Me();
            Start();
            App.NotificationTitle = "Event Cancel"; // as the platform's push handler leaves it
            Assert.Contains("lblReasonToCancel Label: Moved", Run("link http://www.app.example/Event/" + eventId, "screen"));
            // After Back, the app must stay on MainPage and not show the cancelled event's page
            // again.
            var back = Run("tap Back", "wait", "screen");
            Assert.Contains("== MainPage", back);
            Assert.DoesNotContain("CancelledEventDetailPage", back);
        }
    }
}
