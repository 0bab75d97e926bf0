/*
 * A modal page for picking people: text typed into txtUser starts a paged user search, tapping
 * result rows ticks them into the local userList, and the picks are shown as a three-column tile
 * strip above the results. When three or more characters are typed, the page number is reset and
 * GetUsers runs; GetUsers asks the view model for the search, then passes the success flag and the
 * view model's UsersList to SetUserList, which turns them into UserInfo rows in UserInfoList. Row
 * taps and tile taps both edit userList and then call IsSelectedUsersVisible, which rebuilds the
 * tiles. Save copies userList into the view model's SelectedUsersList, and OnAppearing loads it
 * back on the next visit.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class AddUserPage : BaseContentPage
    {
        /// <summary>
        /// 0 when idle and 1 while a guarded handler runs; Cancel, Save and the close icon share
        /// it, so while one of them is running the others do nothing.
        /// </summary>
        int _tapCount;
        readonly ProfileViewModel profileViewModel;
        /// <summary>
        /// Text of the last search that was started; GetUsers fetches nothing while it is empty, so
        /// a load-more before any search only toggles IsLoading.
        /// </summary>
        string searchvalue = string.Empty;
        /// <summary>
        /// Scratch flag reused for each result row in SetUserList; it is reset to false at the
        /// start of each page and recomputed only while userList has entries.
        /// </summary>
        bool isAlreadySelectedItem = false;
        bool isSearchedValue = false;
        /// <summary>
        /// The page's working selection, matched by UserId; it reaches the view model only through
        /// Save_Tapped.
        /// </summary>
        readonly List<UserInfo> userList = new List<UserInfo>();

        public AddUserPage()
        {
            InitializeComponent();

            // The page binds to this view model and reads and writes its lists and paging state
            // throughout.
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();

            BindingContext = profileViewModel;

            listUsers.ItemTemplate = new DataTemplate(typeof(UserCellView));

            //Reset tribe collections
            profileViewModel.UserInfoList.Where(w => w.IsUnchecked == false).Select(w => w.IsUnchecked = true).ToList();

            // As on the line above, Select changes anything only because ToList enumerates it;
            // together these queries leave every row unticked, with its tribe button and delete
            // icon hidden.
            profileViewModel.UserInfoList.Where(w => w.IsTribeBtnVisible == true).Select(w => w.IsTribeBtnVisible = false).ToList();

            profileViewModel.UserInfoList.Where(w => w.IsDeleteIconVisible == true).Select(w => w.IsDeleteIconVisible = false).ToList();
            profileViewModel.UserInfoList.Where(w => w.Ischecked == true).Select(w => w.Ischecked = false).ToList();

            // Scrolling to the end reruns GetUsers with the current searchvalue and pageNoUser, so
            // it fetches the next page of the last search.
            listUsers.LoadMoreCommand = new Command(GetUsers);

            // SetUserList later replaces this with a projection that keeps one row per UserId.
            listUsers.ItemsSource = profileViewModel.UserInfoList;
        }

        #region Override Methods

        protected override void OnAppearing()
        {
            var selectedUsers = profileViewModel.SelectedUsersList;

            if (selectedUsers != null && selectedUsers.Count > 0)
            {
                // Every saved pick is marked ticked before being added to userList, so its tile
                // and any matching search row agree.
                profileViewModel.SelectedUsersList.Where(w => w.Ischecked == false).Select(w => w.Ischecked = true).ToList();
                foreach (var item in profileViewModel.SelectedUsersList)
                    userList.Add(item);

                IsSelectedUsersVisible();
            }
        }

        #endregion

        #region Page Control EventHandlers

        void AddSelectedUsers()
        {
            foreach (var user in userList)
            {
                // Each pick's UserImage is passed through PageHelper.GetUserImage on every
                // rebuild, and the result is stored back on the UserInfo object.
                user.UserImage = PageHelper.GetUserImage(user.UserImage);
            }

            // The tile strip is built anew on each call: three columns, bound to userList.
            var flowlistView = new DLToolkit.Forms.Controls.FlowListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default,
                FlowColumnCount = 3
            };

            // Each tile is a 50x50 circular photo with a small close icon over it, and the name
            // below.
            var dataTemplate = new DataTemplate(() =>
            {
                var grid = new Grid()
                {
                    Margin = new Thickness(30, 5, 0, 0)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.HorizontalOptions = LayoutOptions.Fill;

                var innerGrid = new Grid();

                var userImage = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFill
                };
                userImage.SetBinding(Image.SourceProperty, new Binding("UserImage"));

                var deleteIcon = new Image
                {
                    HeightRequest = 15,
                    WidthRequest = 15,
                    Margin = new Thickness(40, 5, 0, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Source = "closeIconGray.png"
                };

                innerGrid.Children.Add(userImage, 0, 0);
                // Both images go in cell 0,0, so the icon overlaps the photo; its left margin of
                // 40 places it near the photo's right edge.
                innerGrid.Children.Add(deleteIcon, 0, 0);

                var userName = new ExtendedLabel
                {
                    FontFace = FontFace.London1960,
                    FontSize = 11,
                    TextColor = Color.FromHex("#434343"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                userName.SetBinding(Label.TextProperty, new Binding("UserName"));

                var innerlayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent,
                    Spacing = 0,
                    Margin = 0
                };

                innerlayout.Children.Add(innerGrid);
                innerlayout.Children.Add(userName);
                grid.Children.Add(innerlayout, 0, 0);
                return grid;
            });

            flowlistView.FlowColumnTemplate = dataTemplate;

            flowlistView.FlowItemsSource = userList;

            flowlistView.BackgroundColor = Color.FromHex("#EEF5FB");

            // Tapping a tile removes that person from the picks.
            flowlistView.FlowItemTapped += FlowlistView_FlowItemTapped;

            // The old strip is removed first, so the grid only ever holds the newest one.
            grdUsers.Children.Clear();
            grdUsers.Children.Add(flowlistView, 0, 0);
        }

        /// <summary>
        /// Leaves SelectedUsersList untouched, so ticks made on this visit are dropped.
        /// </summary>
        async void Cancel_Tapped(object sender, EventArgs e)
        {
            // _tapCount stops the handler from running again while it is running, the pop
            // included. It is reset before returning so that later taps still work.
            if (_tapCount == 0)
            {
                _tapCount = 1;

                await Navigation.PopModalAsync();

                _tapCount = 0;
            }

        }

        async void Save_Tapped(object sender, EventArgs e)
        {
            if (_tapCount == 0)
            {
                _tapCount = 1;
                // With no picks, an alert is shown and the page stays open.
                if (userList.Count > 0)
                {
                    // Clearing before copying makes the saved list match userList exactly, in the
                    // same order.
                    profileViewModel.SelectedUsersList.Clear();

                    foreach (var item in userList)
                    {
                        profileViewModel.SelectedUsersList.Add(item);
                    }

                    await Navigation.PopModalAsync();
                }
                else
                {
                    App.Instance.Alert("Please Select Users", "Alert", "OK");
                }

                _tapCount = 0;
            }
        }

        void EntrySearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Clearing the box hides the results but redraws the tiles if any picks exist.
                if (e.NewTextValue == string.Empty)
                {
                    stkListUsers.IsVisible = false;

                    if (userList != null && userList.Count > 0)
                        IsSelectedUsersVisible();
                }
                else
                {
                    // isSearchedValue blocks a second search while one is loading. SetUserList
                    // clears it on every path, as GetUsers does when offline or on an error, so
                    // further typing starts a new search only after the last one has returned.
                    if (txtUser.Text.Length >= 3 && !isSearchedValue)
                    {
                        isSearchedValue = true;

                        // Old results are dropped and the page number set to 1, so SetUserList
                        // takes its first-page branch. Example: typing "abc" starts a search;
                        // typing "abcd" before it returns takes the else branch and hides the
                        // list, and when the "abc" results arrive SetUserList shows the list again
                        // with those results.
                        profileViewModel.UserInfoList.Clear();

                        stkListUsers.IsVisible = true;

                        profileViewModel.pageNoUser = 1;

                        searchvalue = txtUser.Text;

                        GetUsers();
                    }
                    else
                    {
                        // Fewer than three characters, or a search still loading: the list and the
                        // no-user label are hidden.
                        lblNoUser.IsVisible = false;
                        listUsers.IsVisible = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        void ListUsers_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (e.Item == null)
                    return;

                var user = (UserInfo)e.Item;

                // Ischecked and IsUnchecked are always flipped together, so they stay opposite.
                user.Ischecked = !user.Ischecked;

                user.IsUnchecked = !user.IsUnchecked;

                // Matching is by UserId and not by reference, so a row built by a later search
                // still finds a pick loaded in OnAppearing.
                if (!userList.Any(x => x.UserId == user.UserId))
                {
                    userList.Add(user);
                }
                else
                {
                    // Single expects exactly one entry in userList with that UserId.
                    userList.Remove(userList.Where(x => x.UserId == user.UserId).Single());
                }

                IsSelectedUsersVisible();

                // Clearing the selection lets the same row be tapped again to untick it.
                listUsers.SelectedItem = null;
            }
            catch (Exception)
            {
            }
        }

        void CloseIcon_Tapped(object sender, EventArgs e)
        {
            if (_tapCount == 0)
            {
                _tapCount = 1;
                // Setting the text to empty raises EntrySearch_TextChanged, which hides the
                // results.
                txtUser.Text = string.Empty;
                _tapCount = 0;
            }
        }

        void FlowlistView_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
                return;

            var user = (UserInfo)e.Item;

            user.Ischecked = !user.Ischecked;
            user.IsUnchecked = !user.IsUnchecked;
            // Only picked people appear as tiles, so the tapped user is removed without first
            // checking that it is present.
            userList.Remove(userList.Where(x => x.UserId == user.UserId).Single());
            // A search row for the same person may be another object, made while the tile was
            // already picked; it is unticked as well, since the search hits stay listed.
            profileViewModel.UserInfoList.Where(w => w.UserId == user.UserId).Select(w => w.Ischecked = false).ToList();
            profileViewModel.UserInfoList.Where(w => w.UserId == user.UserId).Select(w => w.IsUnchecked = true).ToList();

            // When the last pick is removed, the search is cleared and the results hidden;
            // otherwise the result list is reassigned so the unticked rows show, with one row per
            // UserId.
            if (userList.Count == 0)
            {
                txtUser.Text = string.Empty;
                stkListUsers.IsVisible = false;
            }
            else
                listUsers.ItemsSource = profileViewModel.UserInfoList.GroupBy(x => new { x.UserId }).Select(x => x.FirstOrDefault());

            // With no picks left, this hides the tile strip.
            IsSelectedUsersVisible();
        }

        #endregion

        void IsSelectedUsersVisible()
        {
            if (userList.Count > 0)
            {
                scrollUsers.IsVisible = true;
                AddSelectedUsers();
            }
            else
            {
                scrollUsers.IsVisible = false;
                // The text change raises EntrySearch_TextChanged with empty text; since userList
                // is empty it only hides the results and does not call back here.
                txtUser.Text = string.Empty;
            }
        }

        /// <summary>
        /// isList is the search's success flag and list is the view model's UsersList. There are
        /// four branches: success on page 1, success on a later page, no result on page 1 (shows
        /// the no-user label), and no result on a later page (keeps the rows already loaded). The
        /// two success branches do the same work.
        /// </summary>
        void SetUserList(bool isList, List<SearchUserObject> list)
        {
            if (isList && profileViewModel.pageNoUser < 2)
            {
                var interests = string.Empty;

                lblNoUser.IsVisible = false;
                isAlreadySelectedItem = false;
                listUsers.IsVisible = true;

                foreach (var itemUser in list)
                {
                    interests = string.Empty;

                    if (itemUser.activities != null && itemUser.activities.Count > 0)
                    {
                        var sb = new StringBuilder();

                        foreach (Activities activities in itemUser.activities)
                        {
                            sb.Append(activities.activity.title + ", ");
                        }

                        // Example: titles "Run" and "Swim" build "Run, Swim, ", which Trim turns
                        // into "Run, Swim," and TrimEnd turns into "Run, Swim".
                        interests = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                    }

                    if (userList.Count > 0)
                    {
                        // A result whose id is already picked is added ticked, so picks carry over
                        // into a new search.
                        isAlreadySelectedItem = userList.Any(x => x.UserId == itemUser.id);
                    }

                    // The location is "city,country" when state is empty, otherwise
                    // "city,state,country".
                    profileViewModel.UserInfoList.Add(new UserInfo
                    {
                        UserId = itemUser.id,
                        UserName = itemUser.firstname + " " + itemUser.lastname,
                        UserIntrests = interests,
                        UserEmail = itemUser.email,
                        UserMobile = itemUser.mobile,
                        IsEmailVisible = itemUser.is_email_display,
                        IsMobileVisible = itemUser.is_mobile_display,
                        Ischecked = isAlreadySelectedItem,
                        IsUnchecked = !isAlreadySelectedItem,
                        UserImage = !string.IsNullOrEmpty(itemUser.image) ? PageHelper.GetUserImage(itemUser.image) : "defaultProfileImage.png",
                        UserLocation = string.IsNullOrEmpty(itemUser.state) ? itemUser.city + "," + itemUser.country : itemUser.city + "," + itemUser.state + "," + itemUser.country
                    });
                }

                // UsersList is emptied once copied, so its rows are not added again by a later
                // call.
                profileViewModel.UsersList.Clear();

                // GroupBy keeps the first row for each UserId; if page 2 returns someone already
                // on page 1, they are shown once, although UserInfoList holds both rows.
                listUsers.ItemsSource = profileViewModel.UserInfoList.GroupBy(x => new { x.UserId }).Select(x => x.FirstOrDefault());

                // The page number advances only after a successful load, so a failed later page is
                // requested again at the same number.
                profileViewModel.pageNoUser += 1;

                profileViewModel.IsLoading = false;

                isSearchedValue = false;
            }
            else if (isList)
            {
                isAlreadySelectedItem = false;

                lblNoUser.IsVisible = false;

                listUsers.IsVisible = true;

                var interests1 = string.Empty;

                foreach (var i in list)
                {
                    interests1 = string.Empty;

                    if (i.activities != null && i.activities.Count > 0)
                    {
                        var sb = new StringBuilder();

                        foreach (Activities activities in i.activities)
                        {
                            sb.Append(activities.activity.title + ", ");
                        }

                        interests1 = !string.IsNullOrEmpty(sb.ToString()) ? sb.ToString().Trim().TrimEnd(',') : string.Empty;
                    }

                    if (userList.Count > 0)
                    {
                        isAlreadySelectedItem = userList.Any(x => x.UserId == i.id);
                    }


                    profileViewModel.UserInfoList.Add(new UserInfo
                    {
                        UserId = i.id,
                        UserName = i.firstname + " " + i.lastname,
                        UserIntrests = interests1,
                        UserEmail = i.email,
                        UserMobile = i.mobile,
                        IsEmailVisible = i.is_email_display,
                        IsMobileVisible = i.is_mobile_display,
                        Ischecked = isAlreadySelectedItem,
                        IsUnchecked = !isAlreadySelectedItem,
                        UserImage = !string.IsNullOrEmpty(i.image) ? PageHelper.GetUserImage(i.image) : "defaultProfileImage.png",
                        UserLocation = string.IsNullOrEmpty(i.state) ? i.city + "," + i.country : i.city + "," + i.state + "," + i.country
                    });
                }

                profileViewModel.UsersList.Clear();

                listUsers.ItemsSource = profileViewModel.UserInfoList.GroupBy(x => new { x.UserId }).Select(x => x.FirstOrDefault());

                profileViewModel.pageNoUser += 1;

                profileViewModel.IsLoading = false;

                isSearchedValue = false;
            }
            else if (!isList && profileViewModel.pageNoUser < 2)
            {
                // A first page with no results shows the no-user label in place of the list.
                lblNoUser.IsVisible = true;
                listUsers.IsVisible = false;

                isSearchedValue = false;
            }
            else
            {
                isAlreadySelectedItem = false;

                // Here the list shows UserInfoList directly, without the UserId grouping.
                listUsers.ItemsSource = profileViewModel.UserInfoList;

                isSearchedValue = false;
            }
        }

        async public void GetUsers()
        {
            try
            {
                profileViewModel.IsLoading = true;

                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    // Searching is skipped while searchvalue is empty, which is the case until a
                    // three-character search has started.
                    if (!string.IsNullOrEmpty(searchvalue))
                    {
                        //SearchUser
                        SetUserList(await profileViewModel.SearchUsersFromAPI(searchvalue), profileViewModel.UsersList);
                    }
                }
                else
                {
                    App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    // This resets the view model's own TapCount, which is separate from the page's
                    // _tapCount.
                    profileViewModel.TapCount = 0;
                    isSearchedValue = false;
                }

                profileViewModel.IsLoading = false;
            }
            catch (Exception)
            {
                // On an error, the loading flag and both guards are reset so that the next search
                // can run.
                profileViewModel.IsLoading = false;
                profileViewModel.TapCount = 0;
                isSearchedValue = false;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

    }
}
