/*
 * Drives the app's groups, tribes, suggestions and user search screens end to end, checking both
 * what the app shows and what the server keeps. Each test makes its users and groups through the
 * server API, signs a fresh user into the app with Me, and only then starts it with Open. It then
 * sends text commands through Run and checks the screen text and alerts that come back. Finally it
 * reads the server's state back with Api and the Detail and MemberIds helpers. Where data changes
 * after the app has started, a test moves between tabs or pages before it reads the screen again.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValleRo.Tests
{
    /// <summary>Groups, tribes, their members, user suggestions and user search.</summary>
    public class GroupsTribesTests : AppTest
    {
        /// <summary>
        /// One shared generator, used only by RareInterests to shuffle the interest range, so
        /// separate calls usually give different sets.
        /// </summary>
        static readonly Random random = new Random();

        /// <summary>
        /// A test user: Token authorises API calls, Name is what the search and screen checks look
        /// for, Id is the server id that membership checks compare against.
        /// </summary>
        class Person { public string Token, Name; public int Id; }

        /// <summary>
        /// Builds a Person by asking detailsuser, with the user's own token, for the id of the
        /// first response entry.
        /// </summary>
        Person Info(string token, string name) =>
            new Person { Token = token, Name = name, Id = (int)Api("GET", "/api/detailsuser/", null, token)["response"][0]["id"] };

        /// <summary>Another user, made through the server's API; with interests given, those replace the usual five.</summary>
        Person Other(string name, int[] interests = null)
        {
            // The two true flags and the fixed password are passed as given; the token the server
            // hands back is what all later API calls for this user use.
            Server.NewUser(name, "secret12", true, true, out var token);
            // Sends one object per interest id; with interests null the user keeps what NewUser
            // gave them.
            if (interests != null) Api("POST", "/api/setuserinterests/", new { interests = interests.Select(a => new { activity = a }) }, token);
            return Info(token, name);
        }

        /// <summary>The user the app signs in at its start.</summary>
        Person Me(int[] interests = null)
        {
            // Unique keeps names distinct across tests, so a screen or search check on the name
            // matches only this test's user.
            var name = Unique("Ann");
            // Signs the app in as this user; the token the app stored is then read back, so API
            // calls here act as the same account the app shows.
            SignedInUser(name);
            var token = StoredToken();
            if (interests != null) Api("POST", "/api/setuserinterests/", new { interests = interests.Select(a => new { activity = a }) }, token);
            return Info(token, name);
        }

        /// <summary>Starts the app (signed in, on MainPage) and answers any alerts of its start.</summary>
        void Open()
        {
            // Start may raise alerts on launch; each is answered OK until Driver reports none
            // open, so the first scripted tap reaches MainPage and not a dialog.
            Start();
            while (Driver.OpenDialogs > 0) Run("answer OK");
        }

        /// <summary>Five interests few other users share (the usual test user has the catalogue's first five).</summary>
        static int[] RareInterests() => Enumerable.Range(106, 33).OrderBy(_ => random.Next()).Take(5).ToArray();

        /// <summary>
        /// Creates a group through the API, with type 0 for groups and 2 for tribes in these tests.
        /// The members are listed by id and interest 122 is always attached; the tests below expect
        /// that interest to show as Hiking. The owner is not in the members list, yet the tests
        /// count it as a member, so one member gives "2 members". Returns the new group's id.
        /// </summary>
        int Group(Person owner, string name, int type, params Person[] members) =>
            (int)Api("POST", "/api/group/", new { name, group_type = type, groupusers = members.Select(m => new { user_id = m.Id }), interests = new[] { new { activity_id = 122 } } }, owner.Token)["response"]["id"];

        /// <summary>
        /// Takes the first response entry of detailsgroup, as seen by the given user's token.
        /// </summary>
        JToken Detail(Person who, int id) => Api("GET", "/api/detailsgroup/" + id + "/", null, who.Token)["response"][0];

        /// <summary>The ids of a group's members, the owner first.</summary>
        static string[] MemberIds(JToken detail) => detail["users"].Select(u => (string)u["user_info"]["id"]).ToArray();

        // ---- 1. the Groups tab ---------------------------------------------------------------------------

        [Fact]
        public void The_groups_tab_lists_my_groups_and_invites_with_member_counts_and_the_first_suggestions()
        {
            var interests = RareInterests();
            var bob = Other(Unique("Bob"), interests);
            var me = Me(interests);
            var mine = Unique("Mine");
            var invite = Unique("Invite");
            Group(me, mine, 0, bob);
            Group(bob, invite, 0, me);
            Open();

            var groups = Run("tap Groups", "screen");
            Assert.Contains(mine + " | 2 members", groups);
            Assert.DoesNotContain(invite, groups);
            Assert.Contains(bob.Name + " Tester", groups);
            Assert.Contains("See all smart suggestions", groups);

            var invites = Run("tap \"Group Invites\"", "screen");
            Assert.Contains("Groups to which I am invited", invites);
            Assert.Contains(invite + " | 2 members", invites);
            Assert.DoesNotContain(mine + " |", invites);
        }

        [Fact]
        public void My_groups_come_a_page_at_a_time_and_an_empty_list_shows_its_text()
        {
            // Bob exists only so the groups made below have a member; no groups exist yet when the
            // tab first opens.
            var bob = Other(Unique("Bob"));
            var me = Me();
            Open();
            Assert.Contains("No groups to show", Run("tap Groups", "screen"));

            // Makes 21 groups named Page01 to Page21, one more than the first page holds according
            // to the checks below.
            for (int i = 1; i <= 21; i++) Group(me, "Page" + i.ToString("00"), 0, bob);
            // The groups were made after the app opened, so the test leaves My Groups and comes
            // back to have the list fetched again.
            Run("tap \"Group Invites\"");
            var first = Run("tap \"My Groups\"", "screen");
            // The list runs newest first, so row 20 is Page02 and Page01, the oldest, is not yet
            // on the first page.
            Assert.Contains("20. Page02 | 2 members", first);
            Assert.DoesNotContain("Page01", first);
            // Reading the screen once more shows row 21, which means the second page has been
            // loaded after the first.
            Assert.Contains("21. Page01 | 2 members", Run("screen"));
        }

        // ---- 2. group details -------------------------------------------------------------------------

        [Fact]
        public void A_group_opens_with_its_name_picture_interests_and_members()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Hikers");
            var id = Group(me, name, 0, bob);
            // Gives the group a picture name so the details screen can be checked for the groups/
            // image path built from it.
            Api("PUT", "/api/updategroup/" + id + "/", new { image = "abc1234.png" }, me.Token);
            Open();

            var detail = Run("tap Groups", "tap " + name, "screen");
            Assert.Contains("== GroupDetailPage", detail);
            Assert.Contains("ExtendedLabel: " + name, detail);
            Assert.Contains("groups/abc1234.png", detail);
            Assert.Contains("ExtendedLabel: Hiking", detail);
            Assert.Contains(me.Name + " Tester |", detail);
            Assert.Contains(bob.Name + " Tester |", detail);
            Assert.Contains("btnUpdate Button: Update", detail);
        }

        [Fact]
        public void A_similar_interest_group_left_by_all_its_members_shows_none_of_the_group_opened_before()
        {
            // An interest nobody else holds: its group lists only the two users given it here.
            var me = Me(Enumerable.Range(106, 33).ToArray());
            var held = Enumerable.Range(1, 3).SelectMany(p => Api("GET", "/api/similarinterestgroup/?page=" + p, null, me.Token)["response"])
                .Select(g => (int)g["id"] % 1000000).ToList();
            // The first interest in the range with no listed group, which is then given only to me
            // and Bob.
            var free = Enumerable.Range(106, 33).First(a => !held.Contains(a));
            // A second interest in the range to pair with it: if free is 106 then other is 107,
            // and any other free value gives 106.
            var other = free == 106 ? 107 : 106;
            var bob = Other(Unique("Bob"), new[] { free, other });
            // Cuts my interests down to the same two, so page 1 of the list now holds exactly
            // those two groups, and names maps each interest to its group's name.
            Api("POST", "/api/setuserinterests/", new { interests = new[] { new { activity = free }, new { activity = other } } }, me.Token);
            var names = Api("GET", "/api/similarinterestgroup/?page=1", null, me.Token)["response"].ToDictionary(g => (int)g["id"] % 1000000, g => (string)g["name"]);
            Open();

            // Opening the group for other shows Bob in it, which puts a member list on the details
            // page before the next step.
            Assert.Contains(bob.Name + " Tester |", Run("tap \"" + names[other] + "\"", "screen"));
            Run("tap Back");
            // Both members drop the interest while the list is showing.
            foreach (var token in new[] { me.Token, bob.Token })
                Api("POST", "/api/setuserinterests/", new { interests = new[] { new { activity = other } } }, token);
            // The list was loaded before the interests changed, so it still shows free's group.
            // Opening it must show the details page without Bob carried over from the group opened
            // before.
            var detail = Run("tap \"" + names[free] + "\"", "screen");
            Assert.Contains("== GroupDetailPage", detail);
            Assert.DoesNotContain(bob.Name, detail);
        }

        // ---- 3. create and update a group -------------------------------------------------------------

        [Fact]
        public void A_group_is_created_with_a_photo_members_and_interests()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Climbers");
            Open();

            // Picks a photo from the gallery, names the group, and adds Bob by searching his name
            // and selecting the first hit. It then chooses Sports and then Swimming as the
            // interest and saves back to the form before reading it.
            var saved = Run("tap Groups", "tap +", "tap Camera", "tap \"Choose from Gallery\"", "type entryGroupName " + name,
                "tap \"Add People\"", "type txtUser " + bob.Name, "select listUsers 1", "tap Save",
                "tap lblInterests", "tap Sports", "tap Swimming", "tap Save", "screen");
            Assert.Contains("lblUsers Label: " + bob.Name + " Tester", saved);
            Assert.Contains("lblInterests Label: Swimming", saved);

            Assert.Contains("ALERT Success: Group Created Successfully", Run("tap \"Create Group\""));
            var list = Run("answer OK", "screen");
            Assert.Contains("== MainPage", list);
            Assert.Contains(name + " | 2 members", list);

            // The id is found by name on the first page of mygroups, since the UI created the
            // group and the test has no id for it.
            var id = (int)Api("GET", "/api/mygroups/?page=1", null, me.Token)["response"].First(g => (string)g["name"] == name)["id"];
            var detail = Detail(me, id);
            // The owner comes first in the member order, followed by the one member added.
            Assert.Equal(new[] { me.Id.ToString(), bob.Id.ToString() }, MemberIds(detail));
            Assert.Equal("Swimming", (string)detail["activities"][0]["activity"]["title"]);
            // The stored picture name is 32 lowercase hex digits followed by .png.
            Assert.Matches("^[0-9a-f]{32}\\.png$", (string)detail["image"]);
        }

        [Fact]
        public void A_group_is_updated_from_its_details()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Hikers");
            var id = Group(me, name, 0, bob);
            Open();

            // Update opens the same form as create, filled in from the group, including the Hiking
            // interest that Group attached.
            var edit = Run("tap Groups", "tap " + name, "tap Update", "screen");
            Assert.Contains("lblHeader ExtendedLabel: Update a Group", edit);
            Assert.Contains("entryGroupName Entry: " + name, edit);
            Assert.Contains("lblInterests Label: Hiking", edit);

            // type replaces the entry's text, since the saved name is name plus 2 and not the old
            // name repeated.
            Assert.Contains("ALERT Success: Group Updated Successfully", Run("type entryGroupName " + name + "2", "tap \"Update Group\""));
            Assert.Contains(name + "2 | 2 members", Run("answer OK", "screen"));
            var detail = Detail(me, id);
            Assert.Equal(name + "2", (string)detail["name"]);
            // Editing only the name leaves both members in place.
            Assert.Equal(2, detail["users"].Count());
        }

        [Fact]
        public void A_group_needs_a_name_a_member_and_a_name_not_taken()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Taken");
            Group(me, name, 0, bob);
            Open();

            Run("tap Groups", "tap +");
            // The checks run in this order: name first, then members, then a name already in use.
            // Each alert must be answered before the next step.
            Assert.Contains("ALERT Alert: Please enter Group Name", Run("tap \"Create Group\""));
            Assert.Contains("ALERT Alert: Please add members", Run("answer OK", "type entryGroupName " + name, "tap \"Create Group\""));
            Run("answer OK", "tap \"Add People\"", "type txtUser " + bob.Name, "select listUsers 1", "tap Save");
            // The name matches the group made through the API above, so the create is refused even
            // though it has a member.
            Assert.Contains("ALERT Alert: Group with same name already exists.", Run("tap \"Create Group\""));
            Assert.Contains("== CreateGroupPage", Run("answer OK", "screen"));
            // Only the one group made through the API exists; the refused create added nothing.
            Assert.Single(Api("GET", "/api/mygroups/?page=1", null, me.Token)["response"]);
        }

        // ---- 4. delete or leave; remove a member ------------------------------------------------------

        [Fact]
        public void The_trash_icon_deletes_my_group_and_leaves_an_invited_one()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var mine = Group(me, Unique("Mine"), 0, bob);
            var invite = Group(bob, Unique("Invite"), 0, me);
            Open();

            var dialog = Run("tap Groups", "tap Delete", "screen");
            Assert.Contains("Are you sure you want to remove this group?", dialog);
            Assert.Contains("ALERT Alert: Deleted Successfully", Run("tap Yes"));
            Assert.Contains("No groups to show", Run("answer OK", "screen"));
            // Once deleted, the group is gone for its member too, and the server answers 404.
            Assert.Equal(404, (int)Api("GET", "/api/detailsgroup/" + mine + "/", null, bob.Token)["status"]);

            // On Group Invites the same icon only takes me out of the group; the check below
            // confirms Bob's group still exists with just Bob in it.
            Assert.Contains("ALERT Alert: Deleted Successfully", Run("tap \"Group Invites\"", "tap Delete", "tap Yes"));
            Assert.Contains("No groups to show", Run("answer OK", "screen"));
            Assert.Equal(new[] { bob.Id.ToString() }, MemberIds(Detail(bob, invite)));
        }

        [Fact]
        public void A_member_is_removed_through_the_group_details_dialog()
        {
            var bob = Other(Unique("Bob"));
            var cid = Other(Unique("Cid"));
            var me = Me();
            var name = Unique("Crew");
            // My group holds Bob and Cid, and Bob's group invites both me and Cid, for the check
            // at the end.
            var id = Group(me, name, 0, bob, cid);
            var invite = Unique("Invite");
            Group(bob, invite, 0, me, cid);
            Open();

            // The owner sees Remove on each member's row but not on their own; the first is Bob's.
            var rows = Run("tap Groups", "tap " + name, "screen").Split('\n');
            // The first row that contains my name is my own member row, which must carry no
            // Remove.
            Assert.DoesNotContain("Remove", rows.First(r => r.Contains(me.Name)));
            Assert.EndsWith("| Remove", rows.First(r => r.Contains(bob.Name)));
            Assert.Contains("Are you sure you want to remove this member?", Run("tap Remove", "screen"));
            // The first Remove on the page, which is Bob's, is the one tapped, so Bob goes and Cid
            // stays.
            Assert.Contains("ALERT Alert: User Removed Successfully", Run("tap Yes"));
            var detail = Run("answer OK", "screen");
            Assert.DoesNotContain(bob.Name, detail);
            Assert.Contains(cid.Name + " Tester", detail);
            // The server keeps the owner first and only Cid as the remaining member.
            Assert.Equal(new[] { me.Id.ToString(), cid.Id.ToString() }, MemberIds(Detail(me, id)));

            // In a group someone else owns, a member sees no Remove.
            Assert.DoesNotContain("Remove", Run("tap Back", "tap \"Group Invites\"", "tap " + invite, "screen"));
        }

        // ---- 5. tribes --------------------------------------------------------------------------------

        [Fact]
        public void The_tribes_tab_lists_my_tribes_and_opens_one_with_its_members()
        {
            var bob = Other(Unique("Bob"));
            // The tribe made through the API carries the "My Tribe-" prefix in its name, as tribes
            // made in the app do (see the next test).
            var name = "My Tribe-" + Unique("Runners");
            var me = Me();
            // Type 2 makes a tribe, which is then listed on the My Tribes tab.
            Group(me, name, 2, bob);
            Open();

            var tribes = Run("tap \"My Tribes\"", "screen");
            Assert.Contains(name + " | 2 members", tribes);
            var detail = Run("tap " + name, "screen");
            Assert.Contains("== TribesDetailPage", detail);
            Assert.Contains("ExtendedLabel: " + name, detail);
            Assert.Contains(me.Name + " Tester |", detail);
            Assert.Contains(bob.Name + " Tester |", detail);
        }

        [Fact]
        public void A_tribe_is_created_with_the_My_Tribe_prefix_and_updated_without_it()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Walkers");
            Open();

            // The tribe form takes a bare name; the app adds the "My Tribe-" prefix when it saves.
            Run("tap \"My Tribes\"", "tap +", "type entryTribeName " + name, "tap \"Add People\"", "type txtUser " + bob.Name, "select listUsers 1", "tap Save");
            Assert.Contains("ALERT Success: Tribe created successfully", Run("tap btnCreateTribe"));
            Assert.Contains("My Tribe-" + name + " | 2 members", Run("answer OK", "screen"));

            // The edit form shows the name without the prefix, and its people label lists me, the
            // owner, before Bob.
            var edit = Run("tap My Tribe-" + name, "tap Edit", "screen");
            Assert.Contains("entryTribeName Entry: " + name, edit);
            Assert.Contains("lblUsers Label: " + me.Name + " Tester, " + bob.Name + " Tester", edit);
            Assert.Contains("ALERT Success: Tribe updated successfully", Run("type entryTribeName " + name + "2", "tap btnCreateTribe"));
            Assert.Contains("My Tribe-" + name + "2 | 2 members", Run("answer OK", "screen"));
            // After the edit the saved name has the prefix once again.
            Assert.Equal("My Tribe-" + name + "2", (string)Api("GET", "/api/mytribes/?page=1", null, me.Token)["response"][0]["name"]);
        }

        [Fact]
        public void The_trash_icon_deletes_a_tribe()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            // The only tribe, so the single Delete on My Tribes hits it.
            Group(me, "My Tribe-" + Unique("Crew"), 2, bob);
            Open();

            Assert.Contains("Are you sure you want to remove this tribe?", Run("tap \"My Tribes\"", "tap Delete", "screen"));
            Assert.Contains("ALERT Alert: Deleted Successfully", Run("tap Yes"));
            Assert.Contains("No tribes to show", Run("answer OK", "screen"));
            // The delete empties the first page of mytribes on the server too.
            Assert.Empty(Api("GET", "/api/mytribes/?page=1", null, me.Token)["response"]);
        }

        [Fact]
        public void A_tribe_needs_a_name_a_member_and_a_name_not_taken()
        {
            var bob = Other(Unique("Bob"));
            var me = Me();
            var name = Unique("Taken");
            // The existing tribe has the prefix and the typed name does not, yet the create below
            // is still refused, so the name is checked with the prefix added.
            Group(me, "My Tribe-" + name, 2, bob);
            Open();

            Run("tap \"My Tribes\"", "tap +");
            Assert.Contains("ALERT Alert: Please enter Tribe Name", Run("tap btnCreateTribe"));
            Assert.Contains("ALERT Alert: Please add members", Run("answer OK", "type entryTribeName " + name, "tap btnCreateTribe"));
            Run("answer OK", "tap \"Add People\"", "type txtUser " + bob.Name, "select listUsers 1", "tap Save");
            Assert.Contains("ALERT Alert: Tribe with same name already exists.", Run("tap btnCreateTribe"));
            // The refused create left only the tribe made through the API.
            Assert.Single(Api("GET", "/api/mytribes/?page=1", null, me.Token)["response"]);
        }

        [Fact]
        public void A_suggested_user_is_added_to_the_ticked_tribes()
        {
            // Bob shares my rare interests and Cid does not, so Bob is the suggestion whose Add to
            // Tribe is tapped, while Cid is only the tribe's existing member.
            var interests = RareInterests();
            var bob = Other(Unique("Bob"), interests);
            var cid = Other(Unique("Cid"));
            var me = Me(interests);
            var tribe = Group(me, "My Tribe-" + Unique("Crew"), 2, cid);
            Open();

            var page = Run("tap Groups", "tap \"Smart Group Suggestions\"", "tap \"Add to Tribe\"", "screen");
            Assert.Contains("== AddToTribePage", page);
            // Add with no tribe ticked is refused.
            Assert.Contains("ALERT Message: Please select the Tribe to add the member", Run("tap Add"));
            // Tapping the row that starts with "My Tribe-" ticks the only tribe before Add.
            Assert.Contains("ALERT Alert: Member added successfully", Run("answer OK", "tap My Tribe-", "tap Add"));
            Assert.Contains("Groups I made", Run("answer OK", "screen"));
            // Bob is now a member of the ticked tribe on the server.
            Assert.Contains(bob.Id.ToString(), MemberIds(Detail(me, tribe)));
        }

        [Fact]
        public void Create_Tribe_from_adding_to_tribes_keeps_the_user_being_added()
        {
            var interests = RareInterests();
            var bob = Other(Unique("Bob"), interests);
            var me = Me(interests);
            var name = Unique("Pals");
            Open();

            // Create Tribe is opened from the add-to-tribe page of Bob's suggestion, so the form
            // starts with Bob already picked.
            Run("tap Groups", "tap \"See all smart suggestions\"", "tap \"Add to Tribe\"", "tap \"Create Tribe\"", "type entryTribeName " + name);
            Assert.Contains("lblUsers Label: " + bob.Name, Run("screen"));
            Assert.Contains("ALERT Success: Tribe created successfully", Run("tap btnCreateTribe"));
            Assert.Contains("My Tribe-" + name + " | 2 members", Run("answer OK", "screen"));
            var tribe = (int)Api("GET", "/api/mytribes/?page=1", null, me.Token)["response"][0]["id"];
            // The new tribe holds me as owner, then Bob, without him having been picked through
            // the people search.
            Assert.Equal(new[] { me.Id.ToString(), bob.Id.ToString() }, MemberIds(Detail(me, tribe)));
        }

        // ---- 6. suggestions and search ----------------------------------------------------------------

        [Fact]
        public void All_suggestions_come_a_page_at_a_time()
        {
            var interests = RareInterests();
            // Makes 21 users who share my rare interests, one more than a page, in order of
            // creation.
            var people = Enumerable.Range(0, 21).Select(_ => Other(Unique("Sug"), interests)).ToList();
            Me(interests);
            Open();

            var first = Run("tap Groups", "tap \"See all smart suggestions\"", "screen");
            Assert.Contains("== UserSuggestionPage", first);
            // Suggestions run oldest first: the first user made is row 1, with the location text
            // that these test users carry.
            Assert.Contains("1. " + people[0].Name + " Tester | Austin,Texas,United States", first);
            Assert.DoesNotContain(people[20].Name, first);
            // A second screen read brings in row 21 from the next page.
            Assert.Contains("21. " + people[20].Name + " Tester", Run("screen"));
        }

        [Fact]
        public void Add_people_searches_by_name_says_when_nobody_matches_and_needs_someone_ticked()
        {
            var bob = Other(Unique("Bob"));
            Me();
            Open();
            Run("tap Groups", "tap +", "tap \"Add People\"");

            var found = Run("type txtUser " + bob.Name, "screen");
            Assert.Contains("1. " + bob.Name + " Tester | Austin,Texas,United States", found);
            Assert.DoesNotContain("No users found", found);
            // A unique name matches no user, so the empty-result text replaces the list.
            Assert.Contains("No users found", Run("type txtUser " + Unique("Nobody"), "screen"));
            // Save with nobody ticked is refused, and the picker stays open.
            Assert.Contains("ALERT Alert: Please Select Users", Run("tap Save"));
            Assert.Contains("== AddUserPage", Run("answer OK", "screen"));
        }

        [Fact]
        public void Removing_one_of_several_picked_tiles_keeps_the_search_hits_listed()
        {
            var bob = Other(Unique("Bob"));
            var cid = Other(Unique("Cid"));
            var dan = Other(Unique("Dan"));
            Me();
            Open();

            // Bob and then Cid are picked, each as the first hit of a search by name, and then Dan
            // is searched but not picked. Each search is followed by a screen read before
            // selecting.
            Run("tap Groups", "tap +", "tap \"Add People\"", "type txtUser " + bob.Name, "screen", "select listUsers 1",
                "type txtUser " + cid.Name, "screen", "select listUsers 1", "type txtUser " + dan.Name, "screen");
            // Tapping Bob's tile removes him from the picked people.
            var screen = Run("tap \"" + bob.Name + " Tester\"", "screen");
            // After the tile is removed, Dan's search hits stay listed, Bob is gone from the
            // screen, and Cid's tile remains.
            Assert.Contains("1. " + dan.Name + " Tester |", screen);
            Assert.DoesNotContain(bob.Name, screen);
            Assert.Contains(cid.Name + " Tester", screen);
        }

        [Fact]
        public void A_tribe_edit_keeps_its_name_and_shows_one_list_of_people_and_saves_without_a_new_photo_keep_the_photo()
        {
            var bob = Other(Unique("Bob"));
            var cid = Other(Unique("Cid"));
            var me = Me();
            var group = Unique("Hikers");
            var groupId = Group(me, group, 0, bob);
            Api("PUT", "/api/updategroup/" + groupId + "/", new { image = "abc1234.png" }, me.Token);
            // The name holds a second hyphen after the prefix, to check that only the prefix is
            // taken off in the edit form.
            var tribe = "My Tribe-Gym-" + Unique("Buddies");
            var tribeId = Group(me, tribe, 2, bob);
            Open();

            // The tribe is edited with a new photo and one more member: its name shows with only the prefix taken off,
            // and the people picked show in one list of tiles.
            Assert.Contains("entryTribeName Entry: " + tribe.Substring(9), Run("tap \"My Tribes\"", "tap " + tribe, "tap Edit", "screen"));
            // Opens the people picker from the tribe form and adds Cid to the people already
            // there.
            Run("tap lblUsers", "screen", "type txtUser " + cid.Name, "select listUsers 1");
            // Exactly one FlowListView line on the screen: the picked people form a single list of
            // tiles.
            Assert.Single(Run("screen").Split('\n'), l => l == "FlowListView");
            // Saves the tribe with a gallery photo, without retyping its name.
            Run("tap Save", "tap Camera", "tap \"Choose from Gallery\"", "tap btnCreateTribe", "answer OK");
            var tribePhoto = (string)Detail(me, tribeId)["image"];
            // The name is saved unchanged, with the prefix added back only once.
            Assert.Equal(tribe, (string)Detail(me, tribeId)["name"]);
            Assert.Matches("^[0-9a-f]{32}\\.png$", tribePhoto);

            // The group saved after it without a new photo keeps its own.
            Run("tap Groups", "tap " + group, "tap Update", "tap \"Update Group\"", "answer OK");
            // The group was saved right after a tribe got a new photo, and it keeps its own
            // picture name.
            Assert.Equal("abc1234.png", (string)Detail(me, groupId)["image"]);

            // And the other way round: the group gets a new photo, then the tribe is saved without one.
            Run("tap " + group, "tap Update", "tap Camera", "tap \"Choose from Gallery\"", "tap \"Update Group\"", "answer OK");
            // This time the group is saved with a new gallery photo, so its picture name changes.
            Assert.NotEqual("abc1234.png", (string)Detail(me, groupId)["image"]);
            Run("tap \"My Tribes\"", "tap " + tribe, "tap Edit", "tap btnCreateTribe", "answer OK");
            // The tribe, saved after that without a photo, keeps the picture it had, not the
            // group's new one.
            Assert.Equal(tribePhoto, (string)Detail(me, tribeId)["image"]);
        }
    }
}
