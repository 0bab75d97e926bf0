/*
 * Drives the app through text commands passed to Run and checks two things: the screen text that
 * comes back, and the user record the server returns afterwards. Most tests build a signed-in user
 * with Me, and sometimes events through the API with NewEvent, before calling Start or
 * OpenProfile. They then issue tap, type, select and answer commands and assert on page headers
 * (lines starting "== "), control lines and "ALERT" lines. Details and Takes read the stored
 * result back from the server. Any alert a command raises must be dismissed with "answer OK"
 * before the next command on that page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValleRo.Tests
{
    /// <summary>Onboarding, interests, location, settings, profile and edit profile.</summary>
    public class ProfileSettingsTests : AppTest
    {
        /// <summary>The user the app signs in at its start, with a mobile in the app's "+code-number" form; returns the token.</summary>
        string Me(string name = "Ann", bool interests = true, bool location = true)
        {
            // The interests and location flags go straight to SignedInUser. The mobile is then
            // overwritten, so later checks can compare against "+1-5551234567" and the edit form
            // can show 5551234567. The PUT reply is not checked.
            SignedInUser(name, interests, location);
            var token = StoredToken();
            Api("PUT", "/api/updateuser/", new { mobile = "+1-5551234567" }, token);
            return token;
        }

        /// <summary>
        /// Only element [0] of the "response" array is used. Tests read fields such as city,
        /// mobile, image and the display switches from it.
        /// </summary>
        JToken Details(string token) => Api("GET", "/api/detailsuser/", null, token)["response"][0];

        /// <summary>True when the server takes the email and password (its token endpoint's password grant).</summary>
        bool Takes(string email, string password) => http.PostAsync(Server.Url + "/api/o/token/", new FormUrlEncodedContent(new Dictionary<string, string>
            { ["username"] = email, ["password"] = password, ["grant_type"] = "password", ["client_id"] = "x", ["client_secret"] = "x" })).Result.IsSuccessStatusCode;

        /// <summary>An event made through the server's API, starting the given number of days from now.</summary>
        int NewEvent(string token, string name, int days)
        {
            // The start is today's local midnight plus the given days, at 10:00, and the end is
            // two hours later. A negative count such as -5 gives an event already in the past. The
            // "zzz" format adds the local UTC offset to both times.
            var start = new DateTimeOffset(DateTime.Now.Date.AddDays(days).AddHours(10));
            var reply = Api("POST", "/api/event/", new
            {
                name, city = "Austin", state = "TX", country = "United States", event_location = "Hall, Austin, TX, United States",
                event_start_date_time = start.ToString("yyyy-MM-dd HH:mm:sszzz"), event_end_date_time = start.AddHours(2).ToString("yyyy-MM-dd HH:mm:sszzz"),
                is_public = true, interests = new[] { new { activity_id = 101 } }
            }, token);
            // This checks the "status" field in the reply body, not the HTTP status. The returned
            // "id" is what attendeventconfirmation needs.
            Assert.Equal(200, (int)reply["status"]);
            return (int)reply["response"]["id"];
        }

        /// <summary>Starts the app signed in (on MainPage) and opens the Profile tab.</summary>
        string OpenProfile() { Start(); return Run("tap lblProfile", "screen"); }

        /// <summary>
        /// Titles keep the server's order, and the onboarding test compares that exact order.
        /// </summary>
        static List<string> Interests(JToken details) => details["activities"].Select(a => (string)a["activity"]["title"]).ToList();

        /// <summary>The text a list shows between its header line and the next element.</summary>
        static int Rows(string screen, string list) =>
            screen.Split('\n').SkipWhile(l => !l.StartsWith(list)).Skip(1).TakeWhile(l => l.StartsWith("  ")).Count();

        // ---- 1. onboarding ---------------------------------------------------------------------------

        [Fact]
        public void Onboarding_pages_through_its_slides_then_opens_interest_selection()
        {
            // The prefix "55" plus an eight-digit random number gives a ten-digit mobile; for
            // example, 12345678 gives "5512345678".
            var mobile = "55" + new Random().Next(10000000, 99999999);
            Start();
            Run("tap Sign Up", "tap \"Sign up with Email\"", "type \"First Name\" Ola", "type \"Last Name\" Board", "type Email " + Unique("ola") + "@example.com",
                "type entry " + mobile, "type Password abc123", "type \"Confirm Password\" abc123", "tap \"Sign Up\"");
            // The commands from TypeCode for Pin(mobile) come first, then Verify and Accept, all
            // passed to Run as one array.
            Run(TypeCode(Pin(mobile)).Append("tap Verify").Append("tap Accept").ToArray());

            // The Skip button's label follows the carousel position. It reads "Skip" on slides 1
            // and 2, "Done" on slide 3, and "Skip" again after going back to slide 1.
            var first = Run("screen");
            Assert.Contains("== OnBoardPage", first);
            Assert.Contains("btnSkip Button: Skip", first);
            Assert.Contains("btnSkip Button: Skip", Run("select crslOnBoard 2", "screen"));
            Assert.Contains("btnSkip Button: Done", Run("select crslOnBoard 3", "screen"));
            Assert.Contains("btnSkip Button: Skip", Run("select crslOnBoard 1", "screen"));
            Assert.Contains("== SelectInterestPage", Run("tap btnSkip", "screen"));
        }

        // ---- 2. interests ----------------------------------------------------------------------------

        [Fact]
        public void Interests_picked_at_onboarding_are_saved_and_the_location_page_follows()
        {
            // With no interests and no location, Start lands on interest selection, and saving
            // five picks moves on to the location page.
            var token = Me(interests: false, location: false);
            Start();
            var next = Run("tap Sports", "tap Football", "tap Basketball", "tap Tennis", "tap Running", "tap Cycling", "tap Save", "screen");
            Assert.Contains("== SearchLocationPage", next);
            Assert.Equal(new[] { "Football", "Basketball", "Tennis", "Running", "Cycling" }, Interests(Details(token)));
        }

        [Fact]
        public void Interests_edited_from_the_profile_show_on_its_interests_tab()
        {
            // Me's default user already has five interests (the profile test sees "5. Cycling"),
            // so an added Jazz shows as "6. Jazz" on the tab.
            var token = Me();
            OpenProfile();
            Assert.Contains("== SelectInterestPage", Run("tap lblIntrests", "tap \"Edit Interests\"", "screen"));
            var tab = Run("tap Music", "tap Jazz", "tap Save", "tap lblIntrests", "screen");
            Assert.Contains("lblUserName ExtendedLabel: Ann Tester", tab);
            Assert.Contains("6. Jazz", tab);
            Assert.Contains("Jazz", Interests(Details(token)));
        }

        [Fact]
        public void Managed_interests_fill_the_event_editor()
        {
            // The event is created with a single interest. Adding Jazz through the event's Edit
            // Interests makes the review page list "Football, Jazz".
            NewEvent(Me(), Unique("Meet"), 10);
            OpenProfile();
            Run("tap lblMyEvents", "tap Edit", "tap \"Edit Interests\"", "tap Music", "tap Jazz", "tap Save");
            var page = Run("screen");
            Assert.Contains("== EventReviewPage", page);
            Assert.Contains("Label: Football, Jazz", page);
        }

        [Fact]
        public void Onboarding_interests_need_five_and_a_second_tap_unpicks_one()
        {
            var token = Me(interests: false, location: false);
            Start();
            // Four picks are below the minimum of five, so Save raises the alert instead of
            // leaving the page.
            var four = Run("tap Sports", "tap Football", "tap Basketball", "tap Tennis", "tap Running", "tap Save");
            Assert.Contains("ALERT Message: Select atleast 5 interests to proceed. [OK]", four);
            // Tapping Cycling twice picks and then unpicks it, so the count stays at four and the
            // same alert returns. Nothing has reached the server yet, so the interest list is
            // empty.
            var unpicked = Run("answer OK", "tap Cycling", "tap Cycling", "tap Save");
            Assert.Contains("ALERT Message: Select atleast 5 interests to proceed. [OK]", unpicked);
            Assert.Empty(Interests(Details(token)));
            // Swimming makes the fifth pick, and Save then opens the location page.
            Assert.Contains("== SearchLocationPage", Run("answer OK", "tap Swimming", "tap Save", "screen"));
        }

        [Fact]
        public void Managed_interests_need_at_least_one()
        {
            Me();
            Start();
            // Saving group interests with none picked gives a different alert text and keeps
            // ManageInterestPage open.
            var text = Run("tap lblGroups", "tap +", "tap lblInterests", "tap Save", "screen");
            Assert.Contains("ALERT Alert: Select interest to proceed [OK]", text);
            Assert.Contains("== ManageInterestPage", text);
        }

        // ---- 3. location -----------------------------------------------------------------------------

        [Fact]
        public void Picking_a_suggested_city_sets_the_home_location()
        {
            // Without a location, Start opens the location search. Typing three letters, "Aus", is
            // enough to list suggestions.
            var token = Me(location: false);
            Start();
            var typed = Run("type entryLocation Aus", "screen");
            Assert.Contains("1. Austin,  |  TX, USA", typed);
            // Confirming the first suggestion stores city, state and country as the suggestion
            // shows them: "Austin", "TX", "USA".
            var main = Run("select lstPlaces 1", "tap Confirm", "screen");
            Assert.Contains("== MainPage", main);
            var me = Details(token);
            Assert.Equal(new[] { "Austin", "TX", "USA" }, new[] { (string)me["city"], (string)me["state"], (string)me["country"] });
        }

        [Fact]
        public void The_current_position_fills_the_location_and_confirming_keeps_it()
        {
            var token = Me(location: false);
            Start();
            // Before anything is typed, the page already shows a position-based place, and Confirm
            // stores exactly that value.
            Assert.Contains("lblUserLocation Label: New York,NY,United States", Run("screen"));
            Assert.Contains("== MainPage", Run("tap Confirm", "screen"));
            var me = Details(token);
            Assert.Equal(new[] { "New York", "NY", "United States" }, new[] { (string)me["city"], (string)me["state"], (string)me["country"] });
        }

        [Fact]
        public void Picking_a_city_and_a_venue_sets_the_event_location()
        {
            NewEvent(Me(), Unique("Meet"), 10);
            OpenProfile();
            // The event address is set from a suggestion plus a venue. The review label puts the
            // venue first: "Opera House, Sydney,  NSW, Australia".
            Run("tap lblMyEvents", "tap Edit", "tap \"Edit Address\"", "tap entryLocation", "type entryLocation Syd", "select lstPlaces 1",
                "type entryVenueDetail Opera House", "tap Set");
            var page = Run("screen");
            Assert.Contains("== EventReviewPage", page);
            Assert.Contains("Label: Opera House, Sydney,  NSW, Australia", page);
        }

        [Fact]
        public void Suggestions_start_at_three_letters_and_an_unknown_place_finds_none()
        {
            Me(location: false);
            Start();
            // Two letters, "Au", show no list at all.
            Assert.DoesNotContain("lstPlaces", Run("type entryLocation Au", "screen"));
            // An unmatched query shows a single "No Result found" row. Selecting that row leaves
            // the typed text in entryLocation unchanged.
            var none = Run("type entryLocation Qzxq", "screen");
            Assert.Contains("1. No Result found", none);
            Assert.Contains("entryLocation Entry: Qzxq", Run("select lstPlaces 1", "screen"));
        }

        [Fact]
        public void Updating_the_location_without_a_place_is_refused()
        {
            Me();
            OpenProfile();
            // Update Location with nothing picked is refused, and the page stays open.
            var text = Run("tap \"Edit Profile\"", "tap lblLocation", "tap \"Update Location\"", "screen");
            Assert.Contains("ALERT Alert: Please select the location to proceed [OK]", text);
            Assert.Contains("== SearchLocationPage", text);
        }

        // ---- 4. settings -----------------------------------------------------------------------------

        [Fact]
        public void Settings_switches_are_saved_and_shown_again_on_reopening()
        {
            var token = Me();
            OpenProfile();
            var before = Run("tap Settings", "screen");
            // The defaults expected here are notifications on, email display off and contact
            // display off, each label followed by its switch image.
            Assert.Contains("Label: Notifications\nImage: switchOn.png\nLabel: Display Email\nImage: switchOff.png\nLabel: Display Contact\nImage: switchOff.png", before);
            // Each tap flips one switch. X closes the page, and reopening it shows every switch
            // inverted.
            Run("tap Notifications", "tap \"Display Email\"", "tap \"Display Contact\"", "tap X");
            var again = Run("tap Settings", "screen");
            Assert.Contains("Label: Notifications\nImage: switchOff.png\nLabel: Display Email\nImage: switchOn.png\nLabel: Display Contact\nImage: switchOn.png", again);
            var me = Details(token);
            // The server fields match the flipped switches: notification_status false,
            // is_email_display true, is_mobile_display true.
            Assert.Equal(new[] { false, true, true }, new[] { (bool)me["notification_status"], (bool)me["is_email_display"], (bool)me["is_mobile_display"] });
        }

        [Fact]
        public void About_and_privacy_open_their_pages_and_share_app_shares()
        {
            Me();
            OpenProfile();
            var about = Run("tap Settings", "tap \"About Us\"", "screen");
            Assert.Contains("lblHeader ExtendedLabel: About Us", about);
            // Both pages are web views loading the test server's staicpagescontent paths.
            Assert.Contains("webView WebView: " + Server.Url + "/api/staicpagescontent/about", about);
            var privacy = Run("tap X", "tap \"Privacy Policy\"", "screen");
            Assert.Contains("webView WebView: " + Server.Url + "/api/staicpagescontent/privacy", privacy);
            // Console output is redirected into a StringWriter so the Share App text can be
            // checked. The finally block puts the old writer back even if Run throws.
            var console = Console.Out;
            var shared = new StringWriter();
            Console.SetOut(shared);
            try { Run("tap X", "tap \"Share App\""); } finally { Console.SetOut(console); }
            Assert.Contains("New Experience in Social Networking, AppStore/PlayStore link under development", shared.ToString());
        }

        [Fact]
        public void Contact_us_sends_the_message()
        {
            Me();
            OpenProfile();
            var message = Unique("Hello");
            var text = Run("tap Settings", "tap \"Contact Us\"", "type Email ann@example.com", "type Message " + message, "tap Send");
            Assert.Contains("ALERT Success: Message sent successfully [OK]", text);
            Assert.Contains("== SettingsPage", Run("answer OK", "screen"));
            // The check runs under lock (Server.Log), so code that takes the same lock cannot
            // change the log while it is being searched. The sender appears in angle brackets next
            // to the unique message.
            lock (Server.Log) Assert.Contains(Server.Log, l => l.Contains("<ann@example.com>") && l.Contains(message));
        }

        [Fact]
        public void Contact_us_checks_the_email_and_the_message()
        {
            Me();
            OpenProfile();
            Run("tap Settings", "tap \"Contact Us\"");
            // The checks run in a fixed order: an empty email first, then its format ("ann@"
            // fails), then an empty message.
            Assert.Contains("ALERT Alert: Please enter your email [OK]", Run("tap Send"));
            Assert.Contains("ALERT Alert: Invalid email ID [OK]", Run("answer OK", "type Email ann@", "tap Send"));
            Assert.Contains("ALERT Alert: Please enter message [OK]", Run("answer OK", "type Email ann@example.com", "tap Send"));
            // Upper-case letters pass the email check, because the alert that comes back is about
            // the message.
            Assert.Contains("ALERT Alert: Please enter message [OK]", Run("answer OK", "type Email Ann@Example.COM", "tap Send"));
            Assert.Contains("== ContactUsPage", Run("answer OK", "screen"));
        }

        [Fact]
        public void Change_password_changes_it()
        {
            // Takes shows that Me's password is secret12 before the change and newpass1 after it.
            // After a successful change the old password no longer works.
            var token = Me();
            var email = (string)Details(token)["email"];
            OpenProfile();
            var text = Run("tap Settings", "tap \"Change Password\"", "type \"Old Password\" secret12", "type \"New Password\" newpass1",
                "type \"Confirm Password\" newpass1", "tap \"Update Password\"");
            Assert.Contains("ALERT Alert: Password has been updated [OK]", text);
            Assert.Contains("== SettingsPage", Run("answer OK", "screen"));
            Assert.True(Takes(email, "newpass1"));
            Assert.False(Takes(email, "secret12"));
        }

        [Fact]
        public void Change_password_refuses_a_wrong_old_password()
        {
            var token = Me();
            var email = (string)Details(token)["email"];
            OpenProfile();
            var text = Run("tap Settings", "tap \"Change Password\"", "type \"Old Password\" wrong123", "type \"New Password\" newpass1",
                "type \"Confirm Password\" newpass1", "tap \"Update Password\"");
            // A wrong old password is rejected, the page stays on ChangePassword, and secret12
            // still signs in.
            Assert.Contains("ALERT Alert: Old password does not match [OK]", text);
            Assert.Contains("== ChangePassword", Run("answer OK", "screen"));
            Assert.True(Takes(email, "secret12"));
        }

        [Fact]
        public void Change_password_checks_its_fields_before_sending()
        {
            Me();
            OpenProfile();
            Run("tap Settings", "tap \"Change Password\"");
            // The checks run in order: all fields empty, then length (the three-character "abc"
            // fails the 6-to-15 rule), then alphanumeric ("abc-def!" has the right length but
            // contains - and !), then mismatch.
            Assert.Contains("ALERT Message: All fields are required [OK]", Run("tap \"Update Password\""));
            Assert.Contains("ALERT Message: Password should be atleast 6 and less than 15 characters [OK]",
                Run("answer OK", "type \"Old Password\" secret12", "type \"New Password\" abc", "type \"Confirm Password\" abc", "tap \"Update Password\""));
            Assert.Contains("ALERT Message: Password should be alphanumeric [OK]",
                Run("answer OK", "type \"New Password\" abc-def!", "type \"Confirm Password\" abc-def!", "tap \"Update Password\""));
            Assert.Contains("ALERT Message: Password and Confirm Password does not match [OK]",
                Run("answer OK", "type \"New Password\" newpass1", "type \"Confirm Password\" newpass2", "tap \"Update Password\""));
        }

        // ---- 5. profile ------------------------------------------------------------------------------

        [Fact]
        public void Profile_shows_the_header_and_the_four_event_tabs()
        {
            var token = Me("Pia");
            var (mine, old, theirs) = (Unique("Mine"), Unique("Old"), Unique("Theirs"));
            // Pia gets one event five days ahead and one five days back.
            NewEvent(token, mine, 5);
            NewEvent(token, old, -5);
            SignedInUser("Bob");
            var other = StoredToken();
            var id = NewEvent(other, theirs, 7);
            // Pia sends status 2 for Bob's event, and the profile then counts "1 Event Attended"
            // and lists that event.
            Assert.Equal(200, (int)Api("PUT", "/api/attendeventconfirmation/" + id + "/", new { status = 2 }, token)["status"]);
            File.WriteAllText(Environment.GetEnvironmentVariable("VALLERO_SETTINGS_FILE"), "{\"CustomUserAccessToken\":\"" + token + "\"}");

            var rsvp = OpenProfile();
            Assert.Contains("lblUserName ExtendedLabel: Pia Tester", rsvp);
            Assert.Contains("lblEventsAttended ExtendedLabel: 1 Event Attended", rsvp);
            Assert.Contains(theirs, rsvp);
            // Bob's event is seven days ahead, so the Past tab of this first list is empty.
            Assert.Contains("Label: No events to show", Run("tap Past", "screen"));
            // My Events lists only Pia's future event, while Past lists the one from five days
            // ago.
            var my = Run("tap lblMyEvents", "screen");
            Assert.Contains(mine, my);
            Assert.DoesNotContain(old, my);
            Assert.Contains(old, Run("tap Past", "screen"));
            Assert.Contains("5. Cycling", Run("tap lblIntrests", "screen"));
        }

        [Fact]
        public void Profile_event_list_pages_by_twenty()
        {
            var token = Me();
            // This creates 21 events, starting 11 to 31 days ahead.
            for (int i = 1; i <= 21; i++) NewEvent(token, "Meet " + i, 10 + i);
            OpenProfile();
            // The first load shows 20 rows under the ExtendedListView header. Rows counts the
            // two-space-indented lines that follow that header.
            var first = Run("tap lblMyEvents", "screen");
            Assert.Equal(20, Rows(first, "ExtendedListView"));
            // A second "screen" with no further tap shows 21 rows, including "Meet 21".
            var next = Run("screen");
            Assert.Equal(21, Rows(next, "ExtendedListView"));
            Assert.Contains("Meet 21", next);
        }

        // ---- 6. edit profile -------------------------------------------------------------------------

        [Fact]
        public void Edit_profile_saves_the_names_location_and_photo_and_the_profile_shows_them()
        {
            var token = Me();
            OpenProfile();
            var form = Run("tap \"Edit Profile\"", "screen");
            Assert.Contains("txtFirstName Entry: Ann", form);
            // The form shows the mobile without its "+1-" prefix. The location reads
            // "Austin,Texas,United States", which differs from the "TX" form stored by the
            // suggestion test.
            Assert.Contains("txtMobile Entry: 5551234567", form);
            Assert.Contains("lblLocation Label: Austin,Texas,United States", form);
            // In one pass this renames the user, picks Sydney, takes a photo and saves.
            var saved = Run("type txtFirstName Anna", "type txtLastName Smith", "tap lblLocation", "type entryLocation Syd", "select lstPlaces 1",
                "tap \"Update Location\"", "tap \"Edit Photo\"", "tap \"Take Photo\"", "tap Save");
            Assert.Contains("ALERT Success: Updated Successfully [OK]", saved);
            var me = Details(token);
            Assert.Equal(new[] { "Anna", "Smith", "Sydney", "NSW", "Australia" },
                new[] { (string)me["firstname"], (string)me["lastname"], (string)me["city"], (string)me["state"], (string)me["country"] });
            // The stored image name ends in ".png". The profile's imgUser line shows a URL on
            // Server.Url that contains that name.
            var image = (string)me["image"];
            Assert.EndsWith(".png", image);
            var profile = Run("answer OK", "screen");
            Assert.Contains("lblUserName ExtendedLabel: Anna Smith", profile);
            Assert.Contains("imgUser CircleImage: " + Server.Url, profile);
            Assert.Contains(image, profile);
            // The URL is the last space-separated token of the first imgUser line, and fetching it
            // must return 200.
            Assert.Equal(System.Net.HttpStatusCode.OK, http.GetAsync(profile.Split('\n').First(l => l.StartsWith("imgUser")).Split(' ').Last()).Result.StatusCode);
        }

        [Fact]
        public void A_changed_mobile_is_saved_after_its_texted_pin()
        {
            var token = Me();
            var mobile = "55" + new Random().Next(10000000, 99999999);
            OpenProfile();
            // Saving a new mobile opens the PIN page, and the server keeps the old number until
            // the PIN is verified.
            Assert.Contains("== OTPPage", Run("tap \"Edit Profile\"", "type txtMobile " + mobile, "tap Save", "screen"));
            Assert.Equal("+1-5551234567", (string)Details(token)["mobile"]);
            var text = Run(TypeCode(Pin(mobile)).Append("tap Verify").ToArray());
            Assert.Contains("ALERT Success: Updated Successfully [OK]", text);
            // After verification the mobile is stored with the "+1-" prefix.
            Assert.Equal("+1-" + mobile, (string)Details(token)["mobile"]);
            Assert.Contains("lblUserName ExtendedLabel: Ann Tester", Run("answer OK", "screen"));
        }

        [Fact]
        public void Deleting_the_photo_saves_the_profile_without_one()
        {
            var token = Me();
            // The photo is set through the API before the app starts, so the edit form begins with
            // one.
            Api("PUT", "/api/updateuser/", new { image = "abc1234.png" }, token);
            OpenProfile();
            Run("tap \"Edit Profile\"", "tap \"Edit Photo\"", "tap \"Delete Photo\"", "tap Save", "answer OK");
            // After Delete Photo and Save, the image field is an empty string and the profile
            // falls back to defaultProfileImage.png.
            Assert.Equal("", (string)Details(token)["image"]);
            Assert.Contains("imgUser CircleImage: defaultProfileImage.png", Run("screen"));
        }

        [Fact]
        public void Edit_profile_checks_the_name_and_the_mobile()
        {
            var token = Me();
            OpenProfile();
            Run("tap \"Edit Profile\"");
            // A cleared first name is caught first. With a name restored, a three-digit mobile is
            // refused, the page stays open and the stored mobile is unchanged.
            Assert.Contains("ALERT Alert: Please enter first name [OK]", Run("type txtFirstName", "tap Save"));
            Assert.Contains("ALERT Alert: Invalid Mobile No. [OK]", Run("answer OK", "type txtFirstName Ann", "type txtMobile 555", "tap Save"));
            Assert.Contains("== EditProfilePage", Run("answer OK", "screen"));
            Assert.Equal("+1-5551234567", (string)Details(token)["mobile"]);
        }

        [Fact]
        public void Closing_edit_interests_and_edit_profile_leaves_the_interests_and_the_home_location_as_they_were()
        {
            var token = Me();
            OpenProfile();
            // X on Edit Interests saves nothing, so the interests tab still has exactly one
            // FlowListView line.
            var tab = Run("tap lblIntrests", "tap \"Edit Interests\"", "tap X", "tap lblIntrests", "screen");
            Assert.Single(tab.Split('\n'), l => l == "FlowListView");
            // A place typed but not picked, then Cancel: the device's position the picker looked up is not kept as home.
            Run("tap \"Edit Profile\"", "tap lblLocation", "type entryLocation Bos", "tap \"Update Location\"", "tap Cancel", "tap Settings", "tap \"Display Email\"");
            // The Display Email tap that followed the Cancel is saved, but the location stays
            // Austin, Texas, United States.
            var me = Details(token);
            Assert.True((bool)me["is_email_display"]);
            Assert.Equal(new[] { "Austin", "Texas", "United States" }, new[] { (string)me["city"], (string)me["state"], (string)me["country"] });
        }
    }
}
