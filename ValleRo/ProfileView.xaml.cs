/*
 * Drives a Xamarin.Forms profile screen that shows the signed-in user's details, three tabs (RSVP
 * events, own events, interests) and, under each event tab, sub-buttons that switch between
 * upcoming and past listings. Tab taps record the chosen tab in App.UserTabSelected, and
 * Handle_Clicked later joins that name with the pressed button's text to form the key that
 * GetButtonClick switches on. Every event load follows the same order: clear templist and
 * MyEventsList, reset pageNo to 1, set pageType, then call GetEventList. A single _tapCount
 * counter is shared by all handlers, so while one handler is awaiting a page push or a fetch, taps
 * routed to the others are ignored. The edit icon copies a fetched event's details into the shared
 * CreateEventViewModel before opening the review page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IO.Swagger.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ValleRo
{
    public partial class ProfileView : ContentView
    {
        /// <summary>
        /// Holds the event lists, paging state and visibility flags that the XAML binds to; it is
        /// also the BindingContext.
        /// </summary>
        readonly ProfileViewModel profileViewModel;
        /// <summary>
        /// Shared view model resolved from the container; the interest grid and the event review
        /// page both read the data this view writes into it.
        /// </summary>
        readonly CreateEventViewModel createEventViewModel;
        /// <summary>
        /// True from construction until any sub-tab button is handled; while true on iOS, the
        /// banner stays visible for a longer run of items while scrolling down.
        /// </summary>
        bool _isFirstAppear;
        /// <summary>
        /// Index in templist of the item that appeared last; comparing against it tells whether the
        /// list is being scrolled down.
        /// </summary>
        int _lastItemAppearedIdx;
        /// <summary>
        /// Re-entry guard shared by every handler: each sets it to 1 before its work and back to 0
        /// afterwards, and skips its work when it is already 1 or more.
        /// </summary>
        int _tapCount;
        readonly IUserService userService;
        /// <summary>
        /// Item index the list must pass before the banner hides; ListEvent_ItemAppearing resets it
        /// on every call.
        /// </summary>
        int minItem = 4;

        public ProfileView()
        {
            InitializeComponent();
            // Both view models come from ServiceContainer, so other pages that resolve the same
            // types can see what this view writes into them.
            profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            BindingContext = profileViewModel;

            // Sets the tab before any tap so that Handle_Clicked builds keys starting with
            // RSVPEvents until the user picks another tab.
            App.UserTabSelected = UserDetails.RSVPEvents.ToString();
            // Opens on the first page of upcoming RSVP events; the lists are cleared first so that
            // entries from an earlier load are not mixed in.
            profileViewModel.templist.Clear();
            profileViewModel.MyEventsList.Clear();
            profileViewModel.pageNo = 1;
            profileViewModel.pageType = "RSVPEvents Upcoming";
            profileViewModel.GetEventList();
            _isFirstAppear = true;
            userService = new UserService();

            // SetUserDetails returns at its first pending await, so if the fetch is still pending
            // the session name set by SetDefault is shown until the server's first and last names
            // replace it.
            SetUserDetails();
            SetDefault();
        }

        async void SetUserDetails()
        {
            // Fills the header only when the fetch succeeds and returns at least one user record;
            // otherwise the labels keep their earlier values.
            var response = await profileViewModel.GetUserInformation();
            profileViewModel.GetProfilePreference();
            if (response && profileViewModel.UserDetailsList != null && profileViewModel.UserDetailsList.Count > 0)
            {
                lblUserName.Text = profileViewModel.UserDetailsList[0].Firstname + " " + profileViewModel.UserDetailsList[0].Lastname ;
                // Picks the text from the attended count: zero or less gives the "No Events
                // Attended yet" text, exactly 1 gives the singular form, and for example 5 gives
                // "5 Events Attended".
                if (profileViewModel.UserDetailsList[0].AttendeedEventCount.Value <= 0)
                    lblEventsAttended.Text = "No Events Attended yet";
                else if (profileViewModel.UserDetailsList[0].AttendeedEventCount.Value > 0 && profileViewModel.UserDetailsList[0].AttendeedEventCount.Value < 2)
                    lblEventsAttended.Text = "1 Event Attended";
                else
                    lblEventsAttended.Text = profileViewModel.UserDetailsList[0].AttendeedEventCount.ToString() + " Events Attended";
                // Falls back to the bundled default picture when the user record has no image
                // name.
                imgUser.Source =!string.IsNullOrEmpty(profileViewModel.UserDetailsList[0].Image)? PageHelper.GetUserImage(profileViewModel.UserDetailsList[0].Image) : "defaultProfileImage.png";
            }
        }

        /// <summary>
        /// Highlights one of the three tab headers by first setting every label to grey and every
        /// underline box to transparent, then colouring only the chosen pair blue; the reset must
        /// come first so the chosen pair is not cleared again.
        /// </summary>
        void TabPageGesture(Label lbl, BoxView eventsBox)
        {
            lblRSVPEvents.TextColor = Color.FromHex("#56596b");
            lblMyEvents.TextColor = Color.FromHex("#56596b");
            lblIntrests.TextColor = Color.FromHex("#56596b");
            lbl.TextColor = Color.FromHex("#1485e6");
            RSVPEventsBox.BackgroundColor = Color.Transparent;
            MyEventsBox.BackgroundColor = Color.Transparent;
            IntrestsBox.BackgroundColor = Color.Transparent;
            eventsBox.BackgroundColor = Color.FromHex("#1485e6");
        }

        void SetDefault()
        {
            // Shows the name kept by SessionManager; SetUserDetails overwrites this label once
            // server data arrives.
            lblUserName.Text = SessionManager.UserName ;
        }

        /// <summary>
        /// Reloads the user's interests into createEventViewModel.UserIntrestsList and rebuilds the
        /// three-column grid of interest tiles in grdYourInterests. It does nothing when there is
        /// no access token. Status 200 builds the grid, status 111 alerts with the first
        /// non_field_errors message, and any other result shows a generic retry alert. An exception
        /// only clears IsLoading and shows no alert.
        /// </summary>
        async void BindUserInterest()
        {
            try
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    createEventViewModel.IsLoading = true;
                    // The list is cleared before the request, so if the call fails the list stays
                    // empty rather than keeping stale items.
                    createEventViewModel.UserIntrestsList.Clear();
                    var response = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
                    if (response.Success && response.ResponseObject.StatusCode == 200)
                    {
                        foreach (var item in response.ResponseObject.Data)
                        {
                            // Only the activity part of each returned entry is kept.
                            createEventViewModel.UserIntrestsList.Add(item.activity);
                        }

                        foreach (var items in createEventViewModel.UserIntrestsList)
                        {
                            // Replaces each stored image name with the value from
                            // PageHelper.GetInterestImage and marks every tile inactive, because
                            // the profile grid only displays interests and shows none of them as
                            // selected.
                            items.image = PageHelper.GetInterestImage(items.image);
                            items.is_active = false;
                        }

                        if (createEventViewModel.UserIntrestsList.Count > 0)
                        {
                            // Three tiles per row, for example seven interests lay out as rows of
                            // 3, 3 and 1.
                            var iconListView = new DLToolkit.Forms.Controls.FlowListView
                            {
                                HasUnevenRows = true,
                                SeparatorVisibility = SeparatorVisibility.None,
                                FlowColumnCount = 3
                            };

                            // Each tile stacks two views in the same grid cell: a fixed 99 by 88
                            // background image, with the icon and the title laid over it.
                            var cell = new DataTemplate(() =>
                            {
                                var grid = new Grid { Margin = new Thickness(5, 5, 0, 0) };
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                                grid.HorizontalOptions = LayoutOptions.Center;
                                var topImageBackground = new Image
                                {
                                    HeightRequest = 88,
                                    WidthRequest = 99,
                                    Source = "yourInterestBg.png",
                                    VerticalOptions = LayoutOptions.Center,
                                    Aspect = Aspect.Fill
                                };
                                var image = new Image
                                {
                                    HeightRequest = 40,
                                    WidthRequest = 40,
                                    VerticalOptions = LayoutOptions.Start,
                                    Aspect = Aspect.AspectFit
                                };
                                // Binds to the lower-case image and title properties of each
                                // interest item.
                                image.SetBinding(Image.SourceProperty, "image");
                                var name = new ExtendedLabel
                                {
                                    FontFace = FontFace.London1960,
                                    FontSize = 11,
                                    TextColor = Color.FromHex("#434343"),
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalOptions = LayoutOptions.End,
                                    Margin = new Thickness(5, 0, 5, 0),
                                    LineBreakMode = LineBreakMode.WordWrap
                                };
                                name.SetBinding(Label.TextProperty, "title");

                                var bottomTextBackground = new StackLayout
                                {
                                    Padding = new Thickness(0),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    BackgroundColor = Color.Transparent,
                                    Spacing = 10,
                                    Margin = 0
                                };
                                bottomTextBackground.Children.Add(image);
                                bottomTextBackground.Children.Add(name);
                                grid.Children.Add(topImageBackground, 0, 0);
                                grid.Children.Add(bottomTextBackground, 0, 0);
                                return grid;
                            });

                            iconListView.FlowColumnTemplate = cell;
                            iconListView.FlowItemsSource = createEventViewModel.UserIntrestsList;
                            iconListView.BackgroundColor = Color.FromHex("#EEF5FB");
                            // Added at row 0, column 0, in place of the list of an earlier load.
                            grdYourInterests.Children.Clear();
                            grdYourInterests.Children.Add(iconListView, 0, 0);
                        }
                        else
                        {
                            // With zero interests the old grid is removed, leaving the area blank.
                            grdYourInterests.Children.Clear();
                        }
                    }
                    else if (response.Success && response.ResponseObject.StatusCode == 111)
                    {
                        await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                    }
                    else
                    {
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                    // This line is reached on every non-exception path, including both alert
                    // branches.
                    createEventViewModel.IsLoading = false;
                }
            }
            catch (Exception)
            {
                createEventViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Switches the profile tab using the UserDetails value carried by the tapped
        /// ExtendedStackLayout. Both event tabs reset the sub-buttons to the first one and reload
        /// page 1 of their upcoming list; the interests tab only swaps visibility and hides the
        /// sub-button bar.
        /// </summary>
        void UserDetail_Tapped(object sender, EventArgs e)
        {
            var stack = sender as ExtendedStackLayout;
            // Stored so that Handle_Clicked can prefix the sub-button text with this tab's name.
            App.UserTabSelected = stack.UserDetails.ToString();
            if (stack != null)
            {
                // Interests are reloaded on every tab tap, including the event tabs. Each
                // successful load with items puts a new FlowListView into the same cell of
                // grdYourInterests.
                BindUserInterest();
                profileViewModel.IsStackMessageVisible = false;
                switch (stack.UserDetails)
                {
                    case UserDetails.RSVPEvents:
                        if (_tapCount < 1)
                        {
                            _tapCount = 1;
                            // The cancel cross is hidden for RSVP events; only the own-events tab
                            // shows it.
                            profileViewModel.IsCrossIconVisible = false;
                            TabPageGesture(lblRSVPEvents, RSVPEventsBox);
                            profileViewModel.IsEventListVisible = true;
                            profileViewModel.IsInterestsVisible = false;
                            profileViewModel.IsStackMessageVisible = false;
                            tabBtnView.IsVisible = true;
                            // Resets the sub-buttons to match the Upcoming listing that is
                            // reloaded just below.
                            btnFirst.BackgroundColor = Color.FromHex("#1485e6");
                            btnSecond.BackgroundColor = Color.Transparent;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageNo = 1;
                            profileViewModel.pageType = "RSVPEvents Upcoming";
                            profileViewModel.GetEventList();
                            _tapCount = 0;
                        }
                        break;

                    case UserDetails.MyEvents:
                        if (_tapCount < 1)
                        {
                            _tapCount = 1;
                            // Shows the cross icon because this tab lists the user's own events,
                            // which Cross_Tapped lets the user cancel.
                            profileViewModel.IsCrossIconVisible = true;
                            TabPageGesture(lblMyEvents, MyEventsBox);
                            profileViewModel.IsEventListVisible = true;
                            profileViewModel.IsInterestsVisible = false;
                            profileViewModel.IsStackMessageVisible = false;
                            tabBtnView.IsVisible = true;
                            btnFirst.BackgroundColor = Color.FromHex("#1485e6");
                            btnSecond.BackgroundColor = Color.Transparent;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageType = "MyEvents Upcoming";
                            profileViewModel.pageNo = 1;
                            profileViewModel.GetEventList();
                            _tapCount = 0;
                        }
                        break;

                    // Any other tab value is treated as the interests tab: the event list and the
                    // upcoming and past bar are hidden and no list is reloaded.
                    default:
                        if (_tapCount < 1)
                        {
                            _tapCount = 1;
                            profileViewModel.IsCrossIconVisible = false;
                            TabPageGesture(lblIntrests, IntrestsBox);
                            profileViewModel.IsEventListVisible = false;
                            profileViewModel.IsInterestsVisible = true;
                            profileViewModel.IsStackMessageVisible = false;
                            tabBtnView.IsVisible = false;
                            _tapCount = 0;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the edit profile page modally; _tapCount stays at 1 while the push is awaited, so
        /// other guarded taps are ignored until then.
        /// </summary>
        async void EditProfile_Tapped(object sender, EventArgs e)
        {
            if(_tapCount<1)
            {
                _tapCount = 1;
                profileViewModel.IsLoading = true;
                await Navigation.PushModalAsync(new EditProfilePage());
                profileViewModel.IsLoading = false;
                _tapCount = 0;
            }
        }

        async void Settings_Tapped(object sender, EventArgs e)
        {
            if(_tapCount<1)
            {
                _tapCount = 1;
                profileViewModel.IsLoading = true;
                await Navigation.PushModalAsync(new SettingsPage());
                profileViewModel.IsLoading = false;
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Fetches the user's interests and opens SelectInterestPage only if the fetch returns
        /// status 200. When offline it shows an alert, and a failed fetch just clears the loading
        /// state. Any exception resets both the loading state and the guard.
        /// </summary>
        async void EditBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                profileViewModel.IsLoading = true;
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (_tapCount < 1)
                    {
                        _tapCount = 1;
                        profileViewModel.IsLoading = true;
                        // Tells the pages that follow that the interest picker was opened from the
                        // profile.
                        App.UserPageType = "UserIntrestPage";
                        createEventViewModel.UserIntrestsList.Clear();
                        var response = await userService.GetUserInterests(App.ServerUrl + "/api/getuserinterests/");
                        if (response.Success && response.ResponseObject.StatusCode == 200)
                        {
                            foreach (var item in response.ResponseObject.Data)
                            {
                                // Only the activity of each entry is added, as in
                                // BindUserInterest, but the image names are left as the server
                                // sent them.
                                createEventViewModel.UserIntrestsList.Add(item.activity);
                            }
                            await Navigation.PushModalAsync(new SelectInterestPage());
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                        }
                        else
                        {
                            profileViewModel.IsLoading = false;
                            _tapCount = 0;
                        }
                    }
                }
                else
                {
                    await App.Instance.Alert("Connection Problem", "Alert", "OK");
                    _tapCount = 0; 
                }
                // Clears loading on every path that does not throw, including the case where a tap
                // was ignored because another handler held the guard.
                profileViewModel.IsLoading = false;
            }
            catch (Exception)
            {
                profileViewModel.IsLoading = false;
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Highlights the pressed sub-button by first resetting all three buttons to the dark
        /// colour, so exactly one stays blue.
        /// </summary>
        void SetButtonColour(Button button)
        {
            btnFirst.BackgroundColor = Color.FromHex("#192249");
            btnSecond.BackgroundColor = Color.FromHex("#192249");
            btnThird.BackgroundColor = Color.FromHex("#192249");
            button.BackgroundColor = Color.FromHex("#1485e6");
        }

        void Handle_Clicked(object sender, EventArgs e)
        {
            var button = sender as ExtendedButton;
            // Builds the key from the current tab and the button text; for example, the RSVPEvents
            // tab and a button labelled Past give "RSVPEvents Past". The key is also stored in the
            // button's ClassId.
            button.ClassId = App.UserTabSelected + " " + button.Text;
            GetButtonClick(button.ClassId);
            if (button != null)
            {
                SetButtonColour(button);
            }
        }

        /// <summary>
        /// Reloads the event list for a tab-and-button key built by Handle_Clicked. Three keys are
        /// matched by exact text, and every other non-empty key, such as "MyEvents Upcoming", falls
        /// to the default case and loads own upcoming events with the cancel cross shown. An empty
        /// key only makes the list visible.
        /// </summary>
        async void GetButtonClick(string classId)
        {
            profileViewModel.IsEventListVisible = true;
            if (!string.IsNullOrEmpty(classId))
            {
                switch (classId)
                {
                    case "RSVPEvents Upcoming":
                        if (_tapCount < 1)
                        {
                            _tapCount = _tapCount + 1;
                            profileViewModel.IsCrossIconVisible = false;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageNo = 1;
                            profileViewModel.pageType = "RSVPEvents Upcoming";
                            profileViewModel.GetEventList();
                            // Clearing the flag lets ListEvent_ItemAppearing use the smaller iOS
                            // threshold from now on.
                            _isFirstAppear = false;
                            _tapCount = 0;
                        }
                        break;

                    case "RSVPEvents Past":
                        if (_tapCount < 1)
                        {
                            _tapCount = _tapCount + 1;
                            profileViewModel.IsCrossIconVisible = false;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageNo = 1;
                            profileViewModel.pageType = "RSVPEvents Past";
                            profileViewModel.GetEventList();
                            _isFirstAppear = false;
                            _tapCount = 0;
                        }
                        break;

                    case "MyEvents Past":

                        if (_tapCount < 1)
                        {
                            _tapCount = _tapCount + 1;
                            // Past own events hide the cross, so only upcoming own events can be
                            // cancelled from the list.
                            profileViewModel.IsCrossIconVisible = false;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageNo = 1;
                            profileViewModel.pageType = "MyEvents Past";
                            profileViewModel.GetEventList();
                            _isFirstAppear = false;
                            _tapCount = 0;
                        }
                        break;

                    default:
                        if (_tapCount < 1)
                        {
                            _tapCount = _tapCount + 1;
                            profileViewModel.IsCrossIconVisible = true;
                            profileViewModel.templist.Clear();
                            profileViewModel.MyEventsList.Clear();
                            profileViewModel.pageNo = 1;
                            profileViewModel.pageType = "MyEvents Upcoming";
                            profileViewModel.GetEventList();
                            _isFirstAppear = false;
                            _tapCount = 0;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows or hides the top banner from the position of the item that just appeared. Moving
        /// down past minItem hides it, and any item at index 0 or 1 shows it again. Items between
        /// those bounds, or a move back up that does not reach the top, leave it as it is. For
        /// example, with minItem 4, index 6 appearing after index 5 hides it, and index 1 shows it.
        /// </summary>
        void ListEvent_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                minItem = 4;
                // On iOS, before any sub-button has been pressed, the banner stays visible until
                // index 16.
                if (Device.OS == TargetPlatform.iOS && _isFirstAppear)
                {
                    minItem = 15;
                }

                // IndexOf returns -1 for an item that is not in templist, which falls into the
                // show branch because -1 is less than 2.
                var itemIdx = profileViewModel.templist.IndexOf((EventListing)e.Item);
                if (itemIdx > minItem && itemIdx > _lastItemAppearedIdx)
                {
                    // The fade is started but not awaited, and IsVisible becomes false at once, so
                    // the banner disappears right away.
                    stackBanner.FadeTo(0, 1000);
                    stackBanner.IsVisible = false;
                }
                else if (itemIdx < 2)
                {
                    // Made visible before fading in, because a hidden view would not show the
                    // fade.
                    stackBanner.IsVisible = true;
                    stackBanner.FadeTo(1, 1000);
                }

                _lastItemAppearedIdx = profileViewModel.templist.IndexOf((EventListing)e.Item);
            }
            catch (Exception)
            {
                // Any exception here, such as an item that is not an EventListing, replaces the
                // whole app root with a new StartPage inside a NavigationPage.
                Application.Current.MainPage = new NavigationPage(new StartPage());
            }
        }

        /// <summary>
        /// Prepares the confirmation dialog for cancelling an event and does not cancel anything
        /// itself. The event id is read from the tapped StackLayout's ClassId.
        /// </summary>
        void Cross_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    var stack = (StackLayout)sender;
                    profileViewModel.DeleteDialogText = "Are you sure you want to cancel this event?";
                    profileViewModel.IsDeleteOptionVisible = true;
                    profileViewModel.DeleteText = "Do you want to cancel this event?";
                    // Convert.ToInt32 throws on non-numeric text, which is caught below; a null
                    // ClassId converts to 0.
                    profileViewModel.TappedEventToCancelId = Convert.ToInt32(stack.ClassId);
                    profileViewModel.pageTypeUser = "Event";
                    _tapCount = 0;
                }
            }
            catch (Exception)
            {
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Opens the detail page for the event whose id is stored in the tapped button's ClassId.
        /// When offline it shows an alert and does not navigate.
        /// </summary>
        async void Event_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount < 1)
                {
                    _tapCount = 1;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        profileViewModel.IsLoading = true;
                        var button = (Button)sender;
                        await Navigation.PushModalAsync(new EventDetailPage(Convert.ToInt32(button.ClassId)));
                        profileViewModel.IsLoading = false;
                        _tapCount = 0;
                    }
                    else
                    {
                        await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                        _tapCount = 0;
                    }
                }
            }
            catch (Exception)
            {
                _tapCount = 0;
                profileViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Loads the tapped event into createEventViewModel for editing and opens EventReviewPage.
        /// </summary>
        async void EditIcon_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (_tapCount<1)
                {
                    _tapCount = _tapCount + 1;
                    profileViewModel.IsLoading = true;
                    var stack = (StackLayout)sender;
                    // Stored before GetEventData starts, so the id is set by the time
                    // GetEventDetail is called.
                    createEventViewModel.TappedEventId = Convert.ToInt32(stack.ClassId);
                    // Started but not awaited; the modal push below begins once GetEventData
                    // reaches a pending await.
                    GetEventData();
                    await Navigation.PushModalAsync(new EventReviewPage());
                    profileViewModel.IsLoading = false;
                    _tapCount = 0;
                }
            }
            catch (Exception)
            {
                _tapCount = 0;
                profileViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Copies each returned event's details into createEventViewModel, so the review page can
        /// show and edit them. Scalar fields take the values of the last item in EventDetailList.
        /// listSelectedInterest and SelectedCreateInterests are appended to without being cleared
        /// here. Nothing is copied if the fetch fails or returns no items.
        /// </summary>
        async void GetEventData()
        {
            var response = await createEventViewModel.GetEventDetail();
            if (response && createEventViewModel.EventDetailList.Count > 0)
            {
                foreach (var item in createEventViewModel.EventDetailList)
                {
                    createEventViewModel.eventImage = !string.IsNullOrEmpty(item.image) ? PageHelper.GetEventImage(item.image) : "eventDefaultImage.png";
                    createEventViewModel.EventName = item.name;
                    createEventViewModel.EventLocation = item.event_location;
                    // Builds the place as "city, state, country", joined with comma and space.
                    App.EventLocation = item.city + ", " + item.state + ", " + item.country;
                    // The summary text, and the dates and times below, are set only when all four
                    // date and time parts are present.
                    if (!string.IsNullOrEmpty(item.start_date) && !string.IsNullOrEmpty(item.start_time) && !string.IsNullOrEmpty(item.end_date) && !string.IsNullOrEmpty(item.end_time))
                    {
                        SetEventDate(item.start_date, item.start_time, item.end_date, item.end_time);
                    }
                    createEventViewModel.Description = item.description;
                    createEventViewModel.Organizer = item.organizer;
                    // Stored as text; ToString gives an empty string if rsvp_limit is a null
                    // nullable.
                    createEventViewModel.RsvpLimit = item.rsvp_limit.ToString();
                    // Convert.ToDateTime gives DateTime.MinValue for a null string and throws on
                    // text it cannot parse.
                    createEventViewModel.RsvpCloseDate = Convert.ToDateTime(item.rsvp_close_date);
                    var labelInterests = string.Empty;
                    if (item.activities != null && item.activities.Count > 0)
                    {
                        StringBuilder interests = new StringBuilder();
                        foreach (var activity in item.activities)
                        {
                            interests.Append(activity.activity.title + ", ");
                            createEventViewModel.listSelectedInterest.Add(new InterestActivity { id = activity.activity.id,image = activity.activity.image,title= activity.activity.title,description= activity.activity.description,is_active= activity.activity.is_active});
                            createEventViewModel.SelectedCreateInterests.Add(new SetInterest { activity = activity.activity.id });
                        }
                        // Removes the trailing separator: for example "Music, Art, " trims to
                        // "Music, Art," and then TrimEnd(',') gives "Music, Art".
                        labelInterests = !string.IsNullOrEmpty(interests.ToString()) ? interests.ToString().Trim().TrimEnd(',') : string.Empty;
                    }
                    createEventViewModel.LabelInterests = labelInterests;
                    createEventViewModel.isPublicEvent = item.is_public;
                    var groupLIst = new List<SelectedGroup>();
                    if (!string.IsNullOrEmpty(item.start_date) && !string.IsNullOrEmpty(item.start_time) && !string.IsNullOrEmpty(item.end_date) && !string.IsNullOrEmpty(item.end_time))
                    {
                        // Each part is parsed from the date and time strings joined with a space
                        // and converted to local time; a parsed value that carries no zone is
                        // treated as UTC by ToLocalTime. The first RSVP limit date is set to the
                        // same day as the event start.
                        createEventViewModel.EventFromDate = DateTime.Parse(item.start_date + " " + item.start_time).ToLocalTime().Date;
                        createEventViewModel.MaxRSVPDate = DateTime.Parse(item.start_date + " " + item.start_time).ToLocalTime().Date;
                        createEventViewModel.EventToDate = DateTime.Parse(item.end_date + " " + item.end_time).ToLocalTime().Date;
                        // Only the time of day is kept for the time fields, so the date and time
                        // pickers can be filled separately.
                        createEventViewModel.EventFromTime = DateTime.Parse(item.start_date + " " + item.start_time).ToLocalTime().TimeOfDay;
                        createEventViewModel.EventToTime = DateTime.Parse(item.end_date + " " + item.end_time).ToLocalTime().TimeOfDay;
                    }
                    createEventViewModel.IsEditableEvent = true;
                    createEventViewModel.IsProfileScreen = true;
                    // The group list is replaced only when the event has groups; with none, any
                    // list already in SelectedGroupList stays as it was.
                    if (item.event_groups.Count > 0)
                    {
                        foreach (EventGroup items in item.event_groups)
                        {
                            // Every group of the event is marked as selected, and the member count
                            // is shown as text, for example 12 becomes "12 members".
                            groupLIst.Add(new SelectedGroup
                            {
                                GroupName = items.group_info.name,
                                GroupId = items.group_info.id,
                                GroupMembers = items.group_info.members_count.ToString() + " members",
                                GroupIcon = items.group_info.image,
                                IsSelected = true
                            });
                        }
                        createEventViewModel.SelectedGroupList = groupLIst;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the one-line summary of start and end from the same combined date and time
        /// strings, converted to local time. Each side is a day-and-month part in upper case, with
        /// two spaces before the day, then the time in 12-hour form. For example, a local 19:05
        /// start appears as "7:05 PM" after the date.
        /// </summary>
        void SetEventDate(string startDate, string startTime, string endDate, string endTime)
        {
            var eventFromDateTime = DateTime.Parse(startDate + " " + startTime).ToLocalTime();
            var eventToDateTime = DateTime.Parse(endDate + " " + endTime).ToLocalTime();
            createEventViewModel.EventDateTimeInfo = eventFromDateTime.Date.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + eventFromDateTime.ToString("h:mm tt").ToUpperInvariant() + " - " + eventToDateTime.Date.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + eventToDateTime.ToString("h:mm tt").ToUpperInvariant();
        }
    }
}
