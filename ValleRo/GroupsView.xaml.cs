/*
 * Code-behind for a groups screen with three tabs: one lists the user's own groups, one lists
 * group invites, and one shows smart user suggestions. Every handler reads and writes state on one
 * ProfileViewModel, which is also the binding context. Tab taps reset that model's paging and
 * lists, swap which list is visible and trigger a reload. The suggestion rows are built in code
 * with an Add to Tribe button each. Navigation handlers share one tap counter, so a second tap is
 * ignored while a modal push is still being awaited.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ImageCircle.Forms.Plugin.Abstractions;
using IO.Swagger.Model;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class GroupsView : ContentView
    {
        /// <summary>
        /// Resolved once from ServiceContainer and used as BindingContext, so every list, flag and
        /// page counter below is read and written through this instance.
        /// </summary>
        readonly ProfileViewModel profileViewModel;
        /// <summary>
        /// Guard shared by the AddToTribe, DeleteGroup, AddGroup, GroupList and SeeAll handlers.
        /// While it is 1, any of them returns without acting, and each handler sets it back to 0 on
        /// success or in its catch.
        /// </summary>
        int _tapCount = 0;
        /// <summary>
        /// Holds the last result of GetSmartUsers; true selects the row-building branch.
        /// </summary>
        bool isList = false;

        /// <summary>
        /// Sets up bindings, then loads the default "My Groups" tab and the suggestion rows.
        /// </summary>
        public GroupsView()
        {
            InitializeComponent();
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            // The binding context is set before SetDefaultValues, so the list and flag changes
            // made there reach bound controls.
            BindingContext = profileViewModel;
            SetDefaultValues();


            // GetSuggestedUsers is async void and returns at its first await, so this and the
            // similar line in SetDefaultValues can run before the smart-user request has finished.
            profileViewModel.IsLoading = false;

        }

        /// <summary>
        /// Puts the view in its starting state: custom groups, group type "My Groups", group page
        /// 1, then loads the first page.
        /// </summary>
        private void SetDefaultValues()
        {
            profileViewModel.groupsMenuType = GroupsMenu.CustomGroups;
            profileViewModel.groupType = "My Groups";
            // Both group lists are cleared and the page is reset before LoadMoreGroups runs, so
            // page 1 is not appended to older results. The same clear-reset-load order is used in
            // each tab case of Group_Tapped.
            profileViewModel.tempGroupList.Clear();
            profileViewModel.GroupsList.Clear();
            profileViewModel.pageNoGroup = 1;
            profileViewModel.TapCount = 0;
            profileViewModel.LoadMoreGroups.Execute(null);
            // Not awaited; the suggestion rows are added to stkSmartUsers once GetSmartUsers
            // returns.
            GetSuggestedUsers();
            profileViewModel.IsLoading = false;
        }

        /// <summary>
        /// Marks one tab as active. All three labels and underline boxes are first set to the
        /// inactive grey and transparent, then only the passed pair gets the blue. This reset must
        /// run first because the passed label and box are among the three being reset.
        /// </summary>
        void TabPageGesture(Label lbl, BoxView eventsBox)
        {
            lblSimilarGroups.TextColor = Color.FromHex("#56596b");
            lblCustomGroups.TextColor = Color.FromHex("#56596b");
            lblSuggestedGroups.TextColor = Color.FromHex("#56596b");
            lbl.TextColor = Color.FromHex("#1485e6");
            SimilarBoxGroup.BackgroundColor = Color.Transparent;
            SuggestedGroupBox.BackgroundColor = Color.Transparent;
            CustomGroupBox.BackgroundColor = Color.Transparent;
            eventsBox.BackgroundColor = Color.FromHex("#1485e6");
        }

        /// <summary>
        /// Opens AddToTribePage for the user whose Id was stored in the button's ClassId by
        /// GetSuggestedUsers.
        /// </summary>
        async void AddToTribe_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;

                    if (sender != null)
                    {
                        var tribeUserId = ((ExtendedButton)sender).ClassId;
                        if (!string.IsNullOrEmpty(tribeUserId))
                        {
                            // Convert.ToInt32 throws on a ClassId that is not a number, and the
                            // catch then resets the counter. A null or empty ClassId is skipped
                            // without navigating.
                            await Navigation.PushModalAsync(new AddToTribePage(Convert.ToInt32(tribeUserId)));
                        }
                    }

                    // Reached only after the modal push completes, so taps made while the push is
                    // pending are dropped.
                    _tapCount = 0;
                }

            }
            catch (Exception exp)
            {
                // Any failure resets the guard so later taps still work.
                _tapCount = 0;

            }
        }

        /// <summary>
        /// Reloads smart user suggestions from page 1 and builds a row of controls for each of the
        /// first three users, shown in stkSmartUsers.
        /// </summary>
        async void GetSuggestedUsers()
        {
            try
            {
                // Both suggestion lists and the page number are reset first, so GetSmartUsers
                // starts again from page 1.
                profileViewModel.SuggestedUserList.Clear();
                profileViewModel.SuggestedTribeUserList.Clear();
                profileViewModel.pageNoSuggestedGroups = 1;

                // One builder serves every row; its Length is set to 0 before each row's interests
                // are collected.
                StringBuilder activityStringBuilder = new StringBuilder();
                isList = await profileViewModel.GetSmartUsers();
                if (isList == true)
                {
                    // A non-empty result turns on the see-all link; the else branch turns it off.
                    profileViewModel.IsSmartSeeAllUsersVisible = true;
                    for (int i = 0; i < profileViewModel.SuggestedTribeUserList.Count; i++)
                    {

                        //for dynamic creation of horizontal list
                        var cdstkHorizontal = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            Spacing = 0
                        };
                        //for dynamic creation of profile image
                        var cdimgHorizontal = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
                        {
                            Aspect = Aspect.AspectFill,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            HeightRequest = 55,
                            WidthRequest = 55,
                            Margin = new Thickness(7, 0, 0, 0),
                            Source = "defaultProfileImage.png",
                        };
                        //for dynamic creation of Name text
                        var cdlblHorizontal = new ExtendedLabel
                        {
                            FontFace = FontFace.London1960,
                            Text = profileViewModel.SuggestedTribeUserList[i].Firstname + " " + profileViewModel.SuggestedTribeUserList[i].Lastname,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = new Thickness(10, 4, 0, 4),
                            FontSize = 13,
                            TextColor = Color.FromHex("#000")
                        };
                        //for dynamic creation of location text
                        var cdlblLocationHorizontal = new ExtendedLabel
                        {
                            FontFace = FontFace.London1960,
                            Text = profileViewModel.SuggestedTribeUserList[i].City + ", " + profileViewModel.SuggestedTribeUserList[i].State + ", " + profileViewModel.SuggestedTribeUserList[i].Country,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Margin = new Thickness(10, 0, 0, 0),
                            FontSize = 11,
                            TextColor = Color.FromHex("#434343")
                        };
                        //for dynamic creation of Interest label
                        activityStringBuilder.Length = 0;
                        if (profileViewModel.SuggestedTribeUserList[i].Activities != null && profileViewModel.SuggestedTribeUserList[i].Activities.Count > 0)
                        {
                            // The builder is shared by the rows and emptied for each; every title
                            // is followed by ", ", including the last.
                            foreach (UserActivity item in profileViewModel.SuggestedTribeUserList[i].Activities)
                            {
                                activityStringBuilder.Append(item.Activity.Title + ", ");
                            }
                        }
                        var cdlblinterestsHorizontal = new ExtendedLabel
                        {
                            FontFace = FontFace.London1960,
                            Text = activityStringBuilder.ToString(),
                            LineBreakMode = LineBreakMode.TailTruncation,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = 10,
                            Margin = new Thickness(10, 0, 0, 0),
                            TextColor = Color.FromHex("#434343")
                        };
                        //for dynamic creation of Add to Tribe button
                        var cdbtnAddTotribeHorizontal = new ExtendedButton
                        {
                            HorizontalOptions = LayoutOptions.Fill,
                            FontFace = FontFace.NewYork1960,
                            FontAttributes = FontAttributes.Bold,
                            HeightRequest = 25,
                            Text = "Add to Tribe",
                            FontSize = 8,
                            ClassId = Convert.ToString(profileViewModel.SuggestedTribeUserList[i].Id),
                            BackgroundColor = Color.FromHex("#37bef9"),
                            TextColor = Color.FromHex("#fff"),
                            Margin = new Thickness(0, 7, 10, 0),
                        };
                        cdbtnAddTotribeHorizontal.Clicked += AddToTribe_Clicked;
                        // The height and corner radius chosen here replace the HeightRequest of 25
                        // set in the initializer. Android gets 30 and 14, iOS 25 and 12, and any
                        // other platform 0 and 0.
                        double ht = 0;
                        switch (Device.RuntimePlatform)
                        {
                            case Device.iOS:
                                ht = 25;
                                break;
                            case Device.Android:
                                ht = 30;
                                break;
                            default:
                                ht = 0;
                                break;
                        }

                        int cr = 0;
                        switch (Device.RuntimePlatform)
                        {
                            case Device.iOS:
                                cr = 12;
                                break;
                            case Device.Android:
                                cr = 14;
                                break;
                            default:
                                cr = 0;
                                break;
                        }
                        // Applied after creation because the values depend on the runtime platform
                        // checked above.
                        cdbtnAddTotribeHorizontal.BorderRadius = cr;
                        cdbtnAddTotribeHorizontal.HeightRequest = ht;
                        //dynamic horizontal adding
                        cdstkHorizontal.Children.Add(cdimgHorizontal);
                        cdstkHorizontal.Children.Add(cdlblHorizontal);
                        cdstkHorizontal.Children.Add(cdlblLocationHorizontal);
                        cdstkHorizontal.Children.Add(cdlblinterestsHorizontal);
                        cdstkHorizontal.Children.Add(cdbtnAddTotribeHorizontal);
                        stkSmartUsers.Children.Add(cdstkHorizontal);

                        //for maximum 3 records only
                        if (i == 2)
                        {
                            // Stops after index 2, so at most three rows are added even if
                            // SuggestedTribeUserList holds more. With five users, rows 0, 1 and 2
                            // are built.
                            break;
                        }
                    }
                }
                else
                {
                    // The no-results label takes the rows' place and the see-all link is hidden.
                    var cdlblnoUsersFound = new ExtendedLabel
                    {
                        FontFace = FontFace.London1960,
                        Text = "Currently we do not have any smart group suggestions matching your profile",
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Margin = new Thickness(10, 4, 0, 4),
                        FontSize = 13,
                        TextColor = Color.FromHex("#000")
                    };
                    // Added in place of the suggestion rows when GetSmartUsers returns false.
                    stkSmartUsers.Children.Add(cdlblnoUsersFound);
                    profileViewModel.IsSmartSeeAllUsersVisible = false;

                }
            }
            catch (Exception exp)
            {
                // A failure during loading or row building clears the loading flag; rows added
                // before the failure stay in stkSmartUsers.
                profileViewModel.IsLoading = false;
            }
        }


        /// <summary>
        /// Switches tabs based on the GroupType of the tapped ExtendedStackLayout. A sender of any
        /// other type is ignored because the cast yields null.
        /// </summary>
        void Group_Tapped(object sender, EventArgs e)
        {
            try
            {
                ExtendedStackLayout ExStackLayout = sender as ExtendedStackLayout;
                if (ExStackLayout != null)
                {
                    switch (ExStackLayout.GroupType)
                    {

                        // The suggestions tab hides the groups list, shows the users list, clears
                        // both group and suggestion lists, and resets both page counters. It then
                        // calls LoadSmartUsers without awaiting it.
                        case GroupsMenu.SuggestedGroups:
                            profileViewModel.groupsMenuType = GroupsMenu.SuggestedGroups;
                            TabPageGesture(lblSuggestedGroups, SuggestedGroupBox);
                            profileViewModel.tempGroupList.Clear();
                            profileViewModel.GroupsList.Clear();
                            profileViewModel.pageNoGroup = 1;
                            listgroups.IsVisible = false;
                            listUsers.IsVisible = true;
                            profileViewModel.SuggestedUserList.Clear();
                            profileViewModel.SuggestedTribeUserList.Clear();
                            profileViewModel.pageNoSuggestedGroups = 1;
                            profileViewModel.LoadSmartUsers();
                            // ToList forces the Where/Select pipelines to run; without it the
                            // assignments inside Select would never execute. These resets act on
                            // whatever SuggestedUserList holds right after LoadSmartUsers is
                            // called.
                            profileViewModel.SuggestedUserList.Where(w => w.IsUnchecked == true).Select(w => w.IsUnchecked = false).ToList();
                            profileViewModel.SuggestedUserList.Where(w => w.IsTribeBtnVisible == false).Select(w => w.IsTribeBtnVisible = true).ToList();
                            profileViewModel.SuggestedUserList.Where(w => w.IsDeleteIconVisible == true).Select(w => w.IsDeleteIconVisible = false).ToList();
                            profileViewModel.SuggestedUserList.Where(w => w.Ischecked == true).Select(w => w.Ischecked = false).ToList();
                            lblHeading1.Text = "Smart Group Suggestions";
                            lblHeading2.Text = "App suggestions based on my profile";
                            break;
                        // Despite its case name, this branch sets the menu type to CustomGroups
                        // with group type "My Groups". It is told apart from the default branch
                        // only by groupType, the headings and the highlighted tab.
                        case GroupsMenu.SimilarGroups:
                            profileViewModel.groupsMenuType = GroupsMenu.CustomGroups;
                            profileViewModel.groupType = "My Groups";
                            listgroups.IsVisible = true;
                            listUsers.IsVisible = false;
                            TabPageGesture(lblSimilarGroups, SimilarBoxGroup);
                            profileViewModel.tempGroupList.Clear();
                            profileViewModel.GroupsList.Clear();
                            profileViewModel.pageNoGroup = 1;

                            profileViewModel.LoadMoreGroups.Execute(null);
                            lblHeading1.Text = "My Groups";
                            lblHeading2.Text = "Groups I made";
                            break;
                        // Every other GroupType value lands here: group type "Other Groups", shown
                        // under the "Group Invites" headings.
                        default:
                            profileViewModel.groupsMenuType = GroupsMenu.CustomGroups;
                            profileViewModel.groupType = "Other Groups";
                            listgroups.IsVisible = true;
                            listUsers.IsVisible = false;
                            profileViewModel.tempGroupList.Clear();
                            profileViewModel.GroupsList.Clear();
                            profileViewModel.pageNoGroup = 1;
                            TabPageGesture(lblCustomGroups, CustomGroupBox);

                            // Runs after the lists and page number are reset, so the first page of
                            // the chosen group type loads into empty lists.
                            profileViewModel.LoadMoreGroups.Execute(null);
                            lblHeading1.Text = "Group Invites";
                            lblHeading2.Text = "Groups to which I am invited";
                            break;

                    }
                }
            }
            catch (Exception exp)
            {
                // This handler does not use _tapCount; on failure it resets the view model's
                // TapCount instead.
                profileViewModel.TapCount = 0;
            }
        }


        /// <summary>
        /// Deletes nothing itself. It records the group Id taken from the button's ClassId, sets
        /// the dialog text and a page-type tag, then makes the delete option visible for the view
        /// model to act on.
        /// </summary>
        void DeleteGroup_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    Button btn = (Button)sender;
                    profileViewModel.TappedGroupId = Convert.ToInt32(btn.ClassId);
                    profileViewModel.DeleteDialogText = "Are you sure you want to remove this group?";

                    // The tag is "SimilarGroup" only when the menu type is SimilarGroups; any
                    // other menu type gives "AllGroup".
                    if (profileViewModel.groupsMenuType == GroupsMenu.SimilarGroups)
                    {
                        profileViewModel.pageTypeUser = "SimilarGroup";
                    }
                    else
                    {
                        profileViewModel.pageTypeUser = "AllGroup";
                    }
                    profileViewModel.IsDeleteOptionVisible = true;

                    // The handler is synchronous, so the guard is set and cleared within this one
                    // call.
                    _tapCount = 0;
                }

            }
            catch (Exception exp)
            {
                _tapCount = 0;

            }
        }

        /// <summary>
        /// Clears isUpdateGroup before opening CreateGroupPage in "Create" mode.
        /// </summary>
        async void AddGroup_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    profileViewModel.isUpdateGroup = false;
                    await Navigation.PushModalAsync(new CreateGroupPage("Create"));
                    _tapCount = 0;
                }
            }
            catch (Exception exp)
            {
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Stores the tapped group's Id on the view model before pushing GroupDetailPage.
        /// </summary>
        async void GroupList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    var tappedGroup = e.Item as Groups;

                    // If the item is not a Groups, tappedGroup is null and this line throws; the
                    // catch then resets the guard without navigating.
                    profileViewModel.TappedGroupId = tappedGroup.GroupId;
                    ((ListView)sender).SelectedItem = null;
                    await Navigation.PushModalAsync(new GroupDetailPage());
                    _tapCount = 0;
                }

            }
            catch (Exception exp)
            {
                _tapCount = 0;

            }
        }

        /// <summary>
        /// Opens UserSuggestionPage, the full list behind the three suggestion rows.
        /// </summary>
        async void SeeAll_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    await Navigation.PushModalAsync(new UserSuggestionPage());
                    _tapCount = 0;
                }

            }
            catch (Exception exp)
            {
                // Resets the guard if the push fails so the link stays usable.
                _tapCount = 0;

            }
        }
    }
}
