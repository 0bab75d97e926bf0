/*
 * Tests creating events, editing an event's name, date and RSVP, setting and changing free time,
 * and creating events preselected for a group or tribe. Each test drives the app with scripted
 * commands through Run and checks the returned screen and alert text, often also checking server
 * state through Api. Most tests seed data over the server's API first (NewEvent, FreeTime,
 * NewGroup), then call Me and then Open. Me comes before Open because the signed-in user is set up
 * before the app starts. All dates are offsets from today through Day, so the tests do not depend
 * on the calendar date. InDaylightSaving changes the TZ variable for a test, and Dispose restores
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValleRo.Tests
{
    /// <summary>Create an event, edit it, edit its date and time, set and change free time, create an event for a group.</summary>
    public class CreateEventTests : AppTest, IDisposable
    {
        /// <summary>
        /// Local midnight today plus the given number of days, so Day(5) is midnight five days
        /// ahead; every date in these tests is built from it.
        /// </summary>
        static DateTime Day(int days) => DateTime.Now.Date.AddDays(days);

        /// <summary>
        /// The yyyy-MM-dd text that the "date" picker commands and the StartsWith check on
        /// rsvp_close_date use.
        /// </summary>
        static string Date(int days) => Day(days).ToString("yyyy-MM-dd");

        /// <summary>How the event lists show a day.</summary>
        static string Shown(int days) => Day(days).ToString("ddd, MMM dd").ToUpperInvariant();

        /// <summary>The user the app signs in at its start; returns the token.</summary>
        string Me()
        {
            // SignedInUser prepares the user, and only then does StoredToken have that user's
            // token to read.
            SignedInUser();
            return StoredToken();
        }

        /// <summary>An event of the user (10:00-12:00 local on the given day, RSVP closing the day before), made through the server's API.</summary>
        int NewEvent(string token, string name, int days)
        {
            // A DateTimeOffset built from a local DateTime takes the local offset of that moment,
            // so "zzz" sends 10:00 local with its offset, for example "+00:00" under UTC.
            var start = new DateTimeOffset(Day(days).AddHours(10));
            // rsvp_close_date is start minus one day and carries no offset, so an event made for
            // day 5 closes on day 4, which is what the edit test expects on its review page.
            var reply = Api("POST", "/api/event/", new
            {
                name, image = "", city = "Austin", state = "TX", country = "United States", event_location = "Hall, Austin, TX, United States",
                organizer = "", event_start_date_time = start.ToString("yyyy-MM-dd HH:mm:sszzz"), event_end_date_time = start.AddHours(2).ToString("yyyy-MM-dd HH:mm:sszzz"),
                description = "About " + name, rsvp_limit = "12", rsvp_close_date = start.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"),
                is_public = true, groups = new object[0], interests = new[] { new { activity_id = 101 } }
            }, token);
            // The status checked here is the "status" field of the reply's JSON body, not the HTTP
            // status code.
            Assert.Equal(200, (int)reply["status"]);
            return (int)reply["response"]["id"];
        }

        /// <summary>
        /// detailsevent answers with an array, and the event is its first element.
        /// </summary>
        JToken Detail(string token, int id) => Api("GET", "/api/detailsevent/" + id + "/", null, token)["response"][0];

        /// <summary>
        /// Read when the test object is built, before any test changes TZ, so that Dispose can put
        /// the original value back.
        /// </summary>
        readonly string zone = Environment.GetEnvironmentVariable("TZ");

        /// <summary>Puts the device in a zone away from the server's UTC that keeps daylight saving on the given day.</summary>
        void InDaylightSaving(int days)
        {
            // If New York is in daylight saving on that day it is used. Otherwise Sydney is used,
            // because its daylight saving falls in the opposite season.
            var newYork = TimeZoneInfo.FindSystemTimeZoneById("America/New_York");
            Environment.SetEnvironmentVariable("TZ", newYork.IsDaylightSavingTime(Day(days)) ? "America/New_York" : "Australia/Sydney");
            // TimeZoneInfo caches the local zone, so without this call TimeZoneInfo.Local and
            // ToLocalTime would keep the zone that was in effect before TZ changed.
            TimeZoneInfo.ClearCachedData();
        }

        /// <summary>
        /// An explicit interface implementation can't be reached by its simple name, so the
        /// Dispose() call below goes to the public Dispose rather than calling itself. TZ is
        /// restored before that call.
        /// </summary>
        void IDisposable.Dispose()
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            Dispose();
        }

        /// <summary>Starts the app (signed in, on MainPage) and answers any alerts of its start.</summary>
        void Open()
        {
            // The one-second wait lets the start-up alerts appear before Answer counts them.
            Start();
            Run("wait 1");
            Answer();
        }

        /// <summary>
        /// Answers OK until the driver reports no open dialog, so it does nothing when no alert is
        /// showing.
        /// </summary>
        void Answer()
        {
            while (Driver.OpenDialogs > 0) Run("answer OK");
        }

        /// <summary>The Create tab's form: dates, times and one interest, then Next.</summary>
        static string[] Form(int days, string from = "10:00", string to = "12:30") => new[]
        {
            "date dtPkrFromDate " + Date(days), "date dtPkrToDate " + Date(days), "time timePkrFromTime " + from, "time timePkrToTime " + to,
            "tap Interests", "tap Sports", "tap Swimming", "tap Save", "tap Next"
        };

        /// <summary>City and venue, name, then the groups page.</summary>
        static string[] LocationAndName(string name) => new[]
        {
            "type entryLocation Bost", "select lstPlaces 1", "type entryVenueDetail City Park", "tap btnConfirm", "type \"Event Name\" " + name, "tap Next"
        };

        /// <summary>The review page's details, RSVP limit and close date.</summary>
        static string[] Review(int closeDays) => new[] { "type Details A day out", "type \"RSVP Limit\" 20", "date dtPkrRsvpDate " + Date(closeDays) };

        // ---- 1. create an event ------------------------------------------------------------------------

        [Fact]
        public void An_event_made_on_the_create_tab_is_created_and_listed_in_all_events_and_my_events()
        {
            // Unique gives each run its own event name, so list checks can't match an event left
            // by an earlier run.
            var name = Unique("Picnic");
            Me();
            Open();
            Run("tap lblCreate", "tap Recommended");
            Run(Form(5));
            Run(LocationAndName(name));
            // Run returns the text its commands produced, alerts included. The first save on the
            // review page fails because no RSVP close date has been set yet.
            Assert.Contains("ALERT Alert: RSVP Close Date is required to proceed.", Run("tap Next", "tap btnMain"));
            Run("tap Photo", "tap \"Choose Photo\"");
            Run(Review(4));
            Assert.Contains("ALERT Success: Event created successfully.", Run("tap Private", "tap btnMain"));
            Answer();
            Run("tap lblCreate", "tap \"All Events\"");
            // Shown(5) is the list's "ddd, MMM dd" form of day 5 in upper case, placed after the
            // name and a bar.
            Assert.Contains(name + " | " + Shown(5), ScreenUntil(name));
            // The place picked from the "Bost" suggestions shows in My Events as "Boston,  MA,
            // USA", after the venue typed in LocationAndName.
            Assert.Contains(Shown(5) + ", 10:00 AM | City Park, Boston,  MA, USA | " + name, Run("tap lblProfile", "tap lblMyEvents", "screen"));
            // The photo was uploaded to the S3 stand-in and the event names it.
            var url = Regex.Match(Run("tap Edit", "screen"), @"eventImage Image: (http\S+/events/\w+\.png)").Groups[1].Value;
            // http is an HttpClient; a plain GET of the captured image URL must return 200.
            Assert.Equal(HttpStatusCode.OK, http.GetAsync(url).Result.StatusCode);
        }

        [Fact]
        public void The_create_form_refuses_bad_dates_and_a_missing_interest()
        {
            // The four alerts come in the order the form checks them: a past start time, an end
            // date before the start date, an end time before the start time on one day, and then
            // missing interests.
            Me();
            Open();
            // A start time of 00:00 on today's date has already passed.
            Run("tap lblCreate", "tap Recommended", "time timePkrFromTime 00:00");
            Assert.Contains("ALERT Alert: Past time cannnot be selected", Run("tap Next"));
            Run("date dtPkrFromDate " + Date(5), "date dtPkrToDate " + Date(4));
            Assert.Contains("ALERT Alert: End Date should be after start date or on same date", Run("tap Next"));
            Run("date dtPkrToDate " + Date(5), "time timePkrFromTime 12:00", "time timePkrToTime 11:00");
            Assert.Contains("ALERT Alert: End time should be after start time for same date event", Run("tap Next"));
            Run("time timePkrToTime 13:00");
            Assert.Contains("ALERT Alert: Select interests to proceed.", Run("tap Next"));
            Answer();
            Assert.Contains("== MainPage", Run("screen"));
        }

        [Fact]
        public void The_review_page_refuses_a_missing_or_bad_rsvp_limit_and_missing_details()
        {
            var name = Unique("Rsvp");
            NewEvent(Me(), name, 5);
            Open();
            // The first word of a "type" command names the field, here by the text it shows. So
            // "type 12" with nothing after it empties the RSVP field that NewEvent filled with 12.
            Assert.Contains("ALERT Alert: RSVP Limit is required to proceed.", Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "type 12", "tap btnMain"));
            Assert.Contains("ALERT Alert: Invalid RSVP Limit, only numerics allowed.", Run("type \"RSVP Limit\" 2x", "tap btnMain"));
            Assert.Contains("ALERT Alert: RSVP Limit cannot be 0.", Run("type 2x 0", "tap btnMain"));
            // The limit becomes 5, and typing nothing into the editor that shows "About name"
            // empties the details.
            Assert.Contains("ALERT Message: Please fill the Event details.", Run("type 0 5", "type \"About " + name + "\"", "tap btnMain"));
            // An eleven-digit limit is larger than Int32.MaxValue (2147483647), and the app
            // answers it with the same numerics alert.
            Assert.Contains("ALERT Alert: Invalid RSVP Limit, only numerics allowed.", Run("answer OK", "type 5 99999999999", "tap btnMain"));
            Answer();
            Assert.Contains("== EventReviewPage", Run("screen"));
        }

        // ---- 2. edit an event --------------------------------------------------------------------------

        [Fact]
        public void An_event_edited_from_my_events_is_prefilled_and_saved_with_the_new_name()
        {
            // This test checks that the review page is prefilled with the name, description, limit
            // and close date that NewEvent sent.
            var name = Unique("Quiz");
            NewEvent(Me(), name, 5);
            Open();
            var review = Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "screen");
            Assert.Contains("lblHeader ExtendedLabel: Update an Event", review);
            Assert.Contains("lblEventName Label: " + name, review);
            Assert.Contains("editorDetails Editor: About " + name, review);
            Assert.Contains("Entry: 12", review);
            // The close date is Day(4) because NewEvent sets RSVP close one day before the day-5
            // start.
            Assert.Contains("lblRsvpCloseDate Label: " + Day(4).ToString("dddd, MMMM dd, yyyy"), review);
            // The name entry is targeted by its current text and replaced with name plus "Night".
            Run("tap \"Edit Name\"", "type " + name + " " + name + "Night", "tap Set");
            Assert.Contains("ALERT Success: Event updated successfully.", Run("tap btnMain"));
            Answer();
            Assert.Contains("| " + name + "Night |", Run("tap lblMyEvents", "screen"));
        }

        [Fact]
        public void Updating_an_event_without_opening_its_address_keeps_its_city_state_and_country()
        {
            // The event is saved without the address being opened, and the city, state and country
            // NewEvent sent must come back unchanged from the server.
            var token = Me();
            var id = NewEvent(token, Unique("Quiz"), 5);
            Open();
            Assert.Contains("Event updated successfully.", Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "tap btnMain"));
            var detail = Detail(token, id);
            Assert.Equal(new[] { "Austin", "TX", "United States" }, new[] { (string)detail["city"], (string)detail["state"], (string)detail["country"] });
        }

        [Fact]
        public void A_later_event_saved_without_a_photo_does_not_take_the_earlier_events_photo()
        {
            // First the first event gets a photo through the app, and the server must show a
            // non-empty image for it. Then a second event with an empty image is saved with no
            // photo chosen, and it must still have an empty image.
            var token = Me();
            var first = NewEvent(token, Unique("First"), 5);
            Open();
            Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "tap Photo", "tap \"Choose Photo\"");
            Assert.Contains("Event updated successfully.", Run("tap btnMain"));
            Answer();
            Assert.NotEqual("", (string)Detail(token, first)["image"]);
            // The second event starts earlier, so it is the first row of My Events.
            var second = NewEvent(token, Unique("Second"), 3);
            Assert.Contains("Event updated successfully.", Run("tap lblMyEvents", "tap Edit", "tap btnMain"));
            Assert.Equal("", (string)Detail(token, second)["image"]);
        }

        // ---- 3. edit the date and time -----------------------------------------------------------------

        [Fact]
        public void A_new_date_set_on_the_review_page_is_shown_there_and_saved()
        {
            // Day 7 is given a zone that is in daylight saving and away from UTC, so converting
            // the server's time back to local crosses a real offset.
            InDaylightSaving(7);
            var token = Me();
            var id = NewEvent(token, Unique("Quiz"), 5);
            Open();
            Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "tap \"Edit Date\"");
            Run("date dtPkrFromDate " + Date(7), "date dtPkrToDate " + Date(7), "time timePkrFromTime 15:00", "time timePkrToTime 17:00");
            var review = Run("tap Set", "screen");
            // The review label uses "ddd, MMM  dd" with two spaces before the day, unlike the list
            // format in Shown.
            Assert.Contains("Label: " + Day(7).ToString("ddd, MMM  dd").ToUpperInvariant() + ", 3:00 PM - ", review);
            // The RSVP can now close up to the new start.
            Assert.Contains("Event updated successfully.", Run("date dtPkrRsvpDate " + Date(6), "tap btnMain"));
            Answer();
            Assert.Contains(Shown(7) + ", 3:00 PM |", Run("tap lblMyEvents", "screen"));
            var detail = Detail(token, id);
            // DateTime.ToLocalTime treats an unspecified kind as UTC. Under New York daylight time
            // (UTC-4), a stored 19:00 therefore becomes 15:00 on day 7.
            Assert.Equal(Day(7).AddHours(15), DateTime.Parse(detail["start_date"] + " " + detail["start_time"]).ToLocalTime());
            // Only the date prefix is compared, because the stored close date also carries a time.
            Assert.StartsWith(Date(6), (string)detail["rsvp_close_date"]);
        }

        [Fact]
        public void Closing_the_date_page_without_set_keeps_and_saves_the_old_date()
        {
            // The picker is moved to day 7 but closed with X instead of Set, so both the review
            // label and the saved start must stay on day 5 at 10:00.
            var token = Me();
            var id = NewEvent(token, Unique("Quiz"), 5);
            Open();
            Run("tap lblProfile", "tap lblMyEvents", "tap Edit", "tap \"Edit Date\"", "date dtPkrFromDate " + Date(7), "date dtPkrToDate " + Date(7));
            Assert.Contains("Label: " + Day(5).ToString("ddd, MMM  dd").ToUpperInvariant() + ", 10:00 AM - ", Run("tap X", "screen"));
            Assert.Contains("Event updated successfully.", Run("tap btnMain"));
            // Detail is called twice, so the date and the time come from two separate API reads of
            // the same event.
            Assert.Equal(Date(5), DateTime.Parse(Detail(token, id)["start_date"] + " " + Detail(token, id)["start_time"]).ToLocalTime().ToString("yyyy-MM-dd"));
        }

        // ---- 4. free time ------------------------------------------------------------------------------

        static readonly string[] FiveMusicInterests = { "tap Interests", "tap Music", "tap \"Live Concerts\"", "tap Jazz", "tap Guitar", "tap Choir", "tap DJing", "tap Save" };

        /// <summary>
        /// Five interests are picked through FiveMusicInterests, and the range is shown as "MMM
        /// d-MMM d" after saving.
        /// </summary>
        [Fact]
        public void Free_time_is_set_the_first_time_and_shown_on_the_free_time_tab()
        {
            Me();
            Open();
            // Free time runs from day 3 to day 4.
            Run("tap lblCreate", "tap \"Free Time\"", "tap btnFreeTime", "date dtPkrFromDate " + Date(3), "date dtPkrToDate " + Date(4));
            Run(FiveMusicInterests);
            Assert.Contains("ALERT Success: Free Time set successfully.", Run("tap Save"));
            Answer();
            var tab = Run("tap lblCreate", "tap \"Free Time\"", "screen");
            Assert.Contains("btnFreeTime ExtendedButton: Change Free Time", tab);
            Assert.Contains(Day(3).ToString("MMM d") + "-" + Day(4).ToString("MMM d"), tab);
            Assert.Contains("Jazz", tab);
        }

        [Fact]
        public void Free_time_needs_at_least_five_interests()
        {
            // Only Jazz and Guitar are picked, which is fewer than the form's minimum of five.
            Me();
            Open();
            Run("tap lblCreate", "tap \"Free Time\"", "tap btnFreeTime", "date dtPkrFromDate " + Date(3), "date dtPkrToDate " + Date(4));
            Run("tap Interests", "tap Music", "tap Jazz", "tap Guitar", "tap Save");
            Assert.Contains("ALERT Alert: Select atleast 5 interests to proceed.", Run("tap Save"));
            // After the refusal the app is still on the date page.
            Assert.Contains("== SelectEventDatePage", Run("screen"));
        }

        /// <summary>Free time (day 3, 09:00-18:00 local) set through the server's API, with the user's five interests.</summary>
        void FreeTime(string token)
        {
            // SelectMany flattens every interest category into one list of activities, and the
            // first five ids are taken from it. The query runs only when Api serializes the body.
            var ids = Api("GET", "/api/getinterests/", null, token)["response"].SelectMany(i => i["interest_activity"]).Take(5).Select(a => new { activity_id = (int)a["id"] });
            // The range is 09:00 to 18:00 local on day 3, which is where the "6:00 PM" end label
            // in the change test comes from.
            var start = new DateTimeOffset(Day(3).AddHours(9));
            Assert.Equal(200, (int)Api("POST", "/api/setfreetime/", new
            {
                start_date_time = start.ToString("yyyy-MM-dd HH:mm:sszzz"), end_date_time = start.AddHours(9).ToString("yyyy-MM-dd HH:mm:sszzz"), interests = ids
            }, token)["status"]);
        }

        [Fact]
        public void Free_time_is_changed_later_only_when_a_value_was_changed()
        {
            // Day 3 is put in a daylight-saving zone before the free time is stored.
            InDaylightSaving(3);
            FreeTime(Me());
            Open();
            var page = Run("tap lblCreate", "tap \"Free Time\"", "tap btnFreeTime", "screen");
            Assert.Contains("lblEndTime Label: 6:00 PM", page);
            // Saving with nothing changed is refused.
            Assert.Contains("ALERT Alert: Update values to save.", Run("tap Save"));
            Answer();
            // Moving the end time to 20:00 makes the shown range "9:00 AM-8:00 PM".
            Run("tap lblEndTime", "time timePkrToTime 20:00");
            Assert.Contains("ALERT Success: Free Time Updated successfully.", Run("tap Save"));
            Answer();
            Assert.Contains("9:00 AM-8:00 PM", Run("tap lblCreate", "tap \"Free Time\"", "screen"));
        }

        [Fact]
        public void A_change_of_interests_alone_is_saved_and_an_unchanged_save_after_it_is_refused()
        {
            // Only the interests are changed, by tapping Jazz under Music. Once that is saved it
            // becomes the baseline, so an unchanged save afterwards is refused.
            FreeTime(Me());
            Open();
            Run("tap lblCreate", "tap \"Free Time\"", "tap btnFreeTime", "tap Interests", "tap Music", "tap Jazz", "tap Save");
            Assert.Contains("ALERT Success: Free Time Updated successfully.", Run("tap Save"));
            Answer();
            Assert.Contains("ALERT Alert: Update values to save.", Run("tap lblCreate", "tap \"Free Time\"", "tap btnFreeTime", "tap Save"));
        }

        // ---- 5. create an event for a group ------------------------------------------------------------

        int NewGroup(string token, string name, int type) =>
            (int)Api("POST", "/api/group/", new { name, group_type = type, groupusers = new object[0], interests = new[] { 101 } }, token)["response"]["id"];

        /// <summary>
        /// The group path opens its own "Create Events" form. The event from NewEvent must not
        /// appear there, although the Create tab lists events.
        /// </summary>
        [Fact]
        public void An_event_created_from_a_group_has_the_group_preselected_and_invites_it()
        {
            var token = Me();
            var group = Unique("Hikers");
            NewGroup(token, group, 0);
            var name = Unique("Hike");
            var listed = Unique("Listed");
            NewEvent(token, listed, 3);
            Open();
            // The wait gives the form time to load before the screen is read.
            var form = Run("tap lblGroups", "tap " + group, "tap \"Create Event\"", "wait 3", "screen");
            Assert.Contains("lblHeading2 ExtendedLabel: Create Events", form);
            Assert.DoesNotContain(listed, form);
            Run(Form(5));
            // On the groups page the source group is ticked ("[x]") and counts its creator as its
            // one member.
            Assert.Contains(group + " | 1 members | [x]", Run(LocationAndName(name).Concat(new[] { "screen" }).ToArray()));
            Assert.Contains("ExtendedLabel: " + group, Run("tap Next", "screen"));
            Run(Review(4));
            Assert.Contains("Event created successfully.", Run("tap btnMain"));
            // First throws if the new event is not on the first page of upcoming events.
            var id = (int)Api("GET", "/api/upcomingevents/?page=1", null, token)["response"].First(e => (string)e["name"] == name)["id"];
            // The saved event names the group as its first invited group.
            Assert.Equal(group, (string)Detail(token, id)["event_groups"][0]["group_info"]["name"]);
        }

        [Fact]
        public void An_event_created_from_a_tribe_preselects_only_that_tribe()
        {
            // NewGroup type 0 makes the group and type 2 makes the tribe. Only the tribe, the last
            // source opened, may be ticked.
            var token = Me();
            var group = Unique("Hikers");
            var tribe = Unique("Walkers");
            NewGroup(token, group, 0);
            NewGroup(token, tribe, 2);
            Open();
            // First from the group, then, changing one's mind, from the tribe.
            Run("tap lblGroups", "tap " + group, "tap \"Create Event\"", "tap lblProfile", "tap lblTribes", "tap " + tribe, "tap \"Create Event\"", "tap Recommended");
            Run(Form(5));
            var groups = Run(LocationAndName(Unique("Walk")).Concat(new[] { "screen" }).ToArray());
            Assert.Contains(tribe + " | 1 members | [x]", groups);
            Assert.Contains(group + " | 1 members | [ ]", groups);
        }

        [Fact]
        public void A_group_ticked_then_unticked_stays_unticked_as_further_pages_load()
        {
            var token = Me();
            // Forty extra groups are made so that the group list needs further pages, and the
            // target group is made after them.
            for (int i = 0; i < 40; i++) NewGroup(token, Unique("Club"), 0);
            var group = Unique("Hikers");
            NewGroup(token, group, 0);
            Open();
            Run("tap lblCreate", "tap Recommended");
            Run(Form(5));
            Run(LocationAndName(Unique("Hike")));
            // Ticked, then the second page loads; unticked, then the third page loads.
            Run("select listgroups 1", "screen", "select listgroups 1", "screen");
            // The target group must still show unticked after the later pages load.
            Assert.Contains(group + " | 1 members | [ ]", Run("screen"));
        }

        [Fact]
        public void A_preselected_group_unticked_stays_unticked_as_the_next_page_loads()
        {
            var token = Me();
            // Twenty extra groups make the list reach a second page, which the "screen" after the
            // untick loads.
            for (int i = 0; i < 20; i++) NewGroup(token, Unique("Club"), 0);
            var group = Unique("Hikers");
            NewGroup(token, group, 0);
            Open();
            Run("tap lblGroups", "tap " + group, "tap \"Create Event\"", "wait 3");
            Run(Form(5));
            Run(LocationAndName(Unique("Hike")));
            Run("select listgroups 1", "screen");
            Assert.Contains(group + " | 1 members | [ ]", Run("screen"));
        }
    }
}
