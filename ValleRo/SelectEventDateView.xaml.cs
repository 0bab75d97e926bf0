/*
 * Shows a paged event list under three tabs (all events, recommended, free time), plus a fading
 * banner and tap handlers that open location, notification, search, event, group and free-time
 * pages modally. A tab change resets the shared paging state (pageNo, eventsUrl, isLastValueEmty
 * and the bound eventLists collection), restyles the tab strip through TabPageGesture and sets
 * header texts through SetHeadersAndMessages. For all and free-time events it also asks
 * GetEventsList for the first page. The list's load-more command calls GetEventsList again for
 * each following page, which appends formatted items to the same collection until a later page
 * comes back empty. The recommended tab fetches nothing and shows a create-event panel instead.
 * Most tap handlers share one counter, so while one of their modal pushes is in progress, taps on
 * the others are ignored.
 */
using System;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using Settings;
using Xamarin.Forms;


namespace ValleRo
{
    public partial class SelectEventDateView : ContentView
    {
        /// <summary>
        /// Shared by every handler that checks it: set to 1 on entry and back to 0 after the push
        /// completes or after the connectivity alert. ListTypeTapped and DeleteGroup_Tapped do not
        /// use it.
        /// </summary>
        int _tapCount; //For handling tap Gesture
        readonly GetEventsViewModel getEventViewModel;
        /// <summary>
        /// Only true until the first tab tap. While true on iOS, ListEvents_ItemAppearing waits for
        /// a higher item index before hiding the banner.
        /// </summary>
        bool _isFirstAppear;
        EventListType eventListType;
        /// <summary>
        /// Only ListTypeTapped assigns this. It compares it with the tapped tab to skip restyling a
        /// tab that is already selected, and it starts at the enum's default value.
        /// </summary>
        public EventListType CurrentEventListType { get => eventListType; set => eventListType = value; }
        /// <summary>
        /// Set when a later page returns no events, and it stops further requests. Each tab change
        /// clears it so paging can start again.
        /// </summary>
        bool isLastValueEmty;
        /// <summary>
        /// Compared with the next appearing index to tell downward scrolling from upward scrolling;
        /// for example, 6 after 5 means moving down.
        /// </summary>
        int _lastItemAppearedIdx; //Variable To Save The Latest Appearing Item Index To Show/Hide The Banner While Scrolling
        /// <summary>
        /// Chooses which header, sub-heading and empty-list texts SetHeadersAndMessages applies.
        /// </summary>
        string tabSelected;
        /// <summary>
        /// Endpoint for the current tab, ending in "?page=". GetEvents receives it together with
        /// pageNo.
        /// </summary>
        string eventsUrl;
        readonly Tab1 tab1;
        /// <summary>
        /// Index an appearing item must pass before the banner hides. It is reset to 4 on each
        /// appearance and raised to 15 on iOS during the first view.
        /// </summary>
        int minItem = 4;
        /// <summary>
        /// The one collection bound to the list. Each tab change clears it, and successive pages
        /// append to it.
        /// </summary>
        readonly ObservableCollection<EventListing> eventLists = new ObservableCollection<EventListing>();
        /// <summary>
        /// Next page to request, starting at 1. It advances only after a page loads with events,
        /// and the test pageNo &lt; 2 marks the first page.
        /// </summary>
        int pageNo = 1;

        /*Constructor class for SelectEventDateView.cs*/
        public SelectEventDateView()
        {
            // SetDefaultData runs first, so it loads the All Events list (unless the page opens
            // for creating) and sets the location text. The create-event check below can then
            // switch to the Recommended tab on top of that.
            InitializeComponent();
            tab1 = new Tab1();
            getEventViewModel = ServiceContainer.Resolve<GetEventsViewModel>();
            BindingContext = getEventViewModel;
            // Each appearing row drives the banner show/hide logic below.
            listEvents.ItemAppearing += ListEvents_ItemAppearing;
            // The list raises LoadMoreCommand to fetch the next page. GetEventsList reads pageNo,
            // eventsUrl and isLastValueEmty, so those must be set before the list scrolls.
            listEvents.LoadMoreCommand = new Command(GetEventsList);
            SetDefaultData(); //To Set default Tab and Bind Data to List
            getEventViewModel.CheckAndSetNotificationCount();

            if (App.IsCreateEvent) //To Redirect Directly To Recommended List On Create Event Closed
            {
                App.IsCreateEvent = false;
                // No GetEventsList call here, because the recommended tab shows the create-event
                // panel instead of a list. SetDefaultData also skipped its fetch, since
                // App.IsCreateEvent was still true when it ran and is only cleared just above.
                TabPageGesture(tab1, lblRecommendedEvents, RecommendedEventsBox);
                pageNo = 1;
                eventsUrl = App.ServerUrl + "/api/recommendedevents/?page=";
                isLastValueEmty = false;
                eventLists.Clear();
                tabSelected = "recommended";
                SetHeadersAndMessages();
            }
            // SetHeadersAndMessages cleared this flag, so it is set again to keep the larger iOS
            // banner threshold for the first scroll.
            _isFirstAppear = true;
        }

        /// <summary>
        /// To Set Default Tab And Data On View Load First Time To Show All Events List When View Loaded First Time
        /// </summary>
        void SetDefaultData()
        {
            // Resets the paging state for the all-events tab before the first request, so
            // GetEventsList starts from page 1 of that endpoint with an empty collection.
            TabPageGesture(tab1, lblAllEvents, AllEventsBox);
            pageNo = 1;
            eventsUrl = App.ServerUrl + "/api/allevents/?page=";
            isLastValueEmty = false;
            eventLists.Clear();
            tabSelected = "allEvents";
            listEvents.IsVisible = true;
            // GetEventsList runs synchronously up to its first await and reads eventsUrl and
            // pageNo there, so both must already hold the values set above.
            if (!App.IsCreateEvent) GetEventsList();
            SetHeadersAndMessages();
            if (!string.IsNullOrEmpty(App.UserLocation))
            {
                // The first comma-separated part is shown, so a location like "Springfield, IL"
                // displays "Springfield". A value with no comma leaves locationText as it was.
                string[] location = App.UserLocation.Split(',');
                if (location.Length > 1)
                {
                    locationText.Text = location[0].Trim();
                    // A blank first part, as in ", IL", discards the saved location so the prompt
                    // text is shown instead.
                    if (locationText.Text.Length < 1)
                    {
                        App.UserLocation = string.Empty;
                        locationText.Text = "Set Location";
                    }
                }
            }
            else
            {
                locationText.Text = "Set Location";
            }
            // SetHeadersAndMessages has just cleared this flag; setting it again keeps the
            // first-view banner threshold active.
            _isFirstAppear = true;
        }

        /// <summary>
        /// Tapped event for user location
        /// </summary>
        async void UserLocationTapped(object sender, EventArgs e)
        {
            // A second tap while a push from any guarded handler is still in progress is ignored.
            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                // The guard is released before returning, so the user can tap again once
                // connectivity returns.
                _tapCount = 0;
                return;
            }
            await Navigation.PushModalAsync(new SearchLocationPage("location", false));
            // Reset only after the modal push finishes, which keeps the guard in place for the
            // whole navigation.
            _tapCount = 0;

        }

        /// <summary>
        /// Tapped event for notifications
        /// </summary>
        async void NotificationTapped(object sender, EventArgs e)
        {
            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;

            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                _tapCount = 0;
                return;
            }
            // Clears the stored new-notification flag and swaps the icon back to the plain image
            // before opening the list.
            AppSettings.AddOrUpdateValue("NewNotification", "False");
            getEventViewModel.NotificationImage = "notification.png";
            await Navigation.PushModalAsync(new NotificationsPage());
            _tapCount = 0;

        }

        /// <summary>
        /// Tapped event for search
        /// </summary>
        async void SearchEvents_Tapped(object sender, EventArgs e)
        {
            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                _tapCount = 0;
                return;
            }
            await Navigation.PushModalAsync(new SearchEventsPage());
            _tapCount = 0;

        }

        /// <summary>
        /// This is a TappedEvent for Evetns
        /// </summary>
        async void Event_Tapped(object sender, EventArgs e)
        {
            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                _tapCount = 0;
                return;
            }
            // The loading indicator stays on while the detail page is pushed, and both branches
            // below turn it off and release the guard.
            getEventViewModel.IsLoading = true;
            Button eventBtn = (Button)sender;
            if (!string.IsNullOrEmpty(eventBtn.ClassId)) //null check for class id
            {
                // The button's ClassId carries the event id as text, which is converted to an int
                // for the detail page.
                await Navigation.PushModalAsync(new EventDetailPage(Convert.ToInt32(eventBtn.ClassId)));
                getEventViewModel.IsLoading = false;
                _tapCount = 0;
            }
            else
            {
                getEventViewModel.IsLoading = false;
                _tapCount = 0;
            }

        }

        ///// <summary>
        ///// Tapped event for list type
        ///// </summary> 
        async void ListTypeTapped(object sender, EventArgs e)
        {
            // This handler does not use the tap guard, so repeated taps can restart a tab's
            // loading.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            listEvents.IsVisible = true;
            listgroups.IsVisible = false;
            // Only an ExtendedStackLayout sender selects a tab. Any other sender, or null, changes
            // nothing beyond the visibility settings above.
            ExtendedStackLayout stackList = sender as ExtendedStackLayout;
            if (stackList != null)
            {
                switch (stackList.EventListType)
                {
                    case EventListType.RecommendedEvents:
                        // The tab strip is restyled only when the tapped tab differs from the
                        // current one. The paging state is reset in either case.
                        if (stackList.EventListType != CurrentEventListType)
                            TabPageGesture(tab1, lblRecommendedEvents, RecommendedEventsBox);
                        pageNo = 1;
                        eventsUrl = App.ServerUrl + "/api/recommendedevents/?page=";
                        isLastValueEmty = false;
                        eventLists.Clear();
                        tabSelected = "recommended";
                        CurrentEventListType = stackList.EventListType;
                        SetHeadersAndMessages();
                        // No fetch for this tab. SetHeadersAndMessages hides the list and shows
                        // the create-event panel instead.
                        return;
                    case EventListType.FreeTimeEvents:
                        if (stackList.EventListType != CurrentEventListType)
                            TabPageGesture(tab1, lblFreeTimeEvents, FreeTimeEventsBox);
                        pageNo = 1;
                        eventsUrl = App.ServerUrl + "/api/freetimeevents/?page=";
                        isLastValueEmty = false;
                        eventLists.Clear();
                        // Called after eventsUrl and pageNo are set, because GetEventsList reads
                        // them before its first await. tabSelected and the headers are then
                        // updated while that request is still pending.
                        GetEventsList();
                        tabSelected = "freeTime";
                        CurrentEventListType = stackList.EventListType;
                        SetHeadersAndMessages();
                        return;
                    default:
                        if (stackList.EventListType != CurrentEventListType)
                            TabPageGesture(tab1, lblAllEvents, AllEventsBox);
                        pageNo = 1;
                        eventsUrl = App.ServerUrl + "/api/allevents/?page=";
                        isLastValueEmty = false;
                        eventLists.Clear();
                        GetEventsList();
                        tabSelected = "allEvents";
                        CurrentEventListType = stackList.EventListType;
                        SetHeadersAndMessages();
                        return;
                }
            }

        }

        /// <summary>
        /// To Delete The Group When Trash Icon Tapped In Similar And My Interest Groups List
        /// Delete Group Popup, TappedGroupId and pageTypeUser are bound to views
        /// </summary>
        void DeleteGroup_Tapped(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }

            // The tapped button's ClassId holds the group id to delete.
            Button groupBtn = (Button)sender;

            getEventViewModel.profileViewModel.DeleteDialogText = "Are you sure you want to remove this group?"; // Populate dialog before opening.
            getEventViewModel.profileViewModel.TappedGroupId = Convert.ToInt32(groupBtn.ClassId);
            // pageTypeUser is "SimilarGroup" when the profile menu shows your groups, and
            // "AllGroup" for any other menu type.
            if (getEventViewModel.profileViewModel.groupsMenuType == GroupsMenuType.YourGroups)
            {
                getEventViewModel.profileViewModel.pageTypeUser = "SimilarGroup";
            }
            else
            {
                getEventViewModel.profileViewModel.pageTypeUser = "AllGroup";
            }
            // Set last, after the dialog text, group id and page type are filled in.
            getEventViewModel.profileViewModel.IsDeleteOptionVisible = true;
        }

        /// <summary>
        /// When User Clicks On Group Item
        /// </summary>
        async void GroupList_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                _tapCount = 0;
                return;
            }
            Groups tappedGroupInfo = (Groups)e.Item;
            // The group id goes on the shared profile view model, because GroupDetailPage is
            // constructed without arguments.
            getEventViewModel.profileViewModel.TappedGroupId = tappedGroupInfo.GroupId;
            ((ListView)sender).SelectedItem = null; // Clear the seclection.
            await Navigation.PushModalAsync(new GroupDetailPage());
            _tapCount = 0;
        }

        /// <summary>
        /// To Check When User Scroll Listing And Show/Hide Tabs Based On List Scrolling
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void ListEvents_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                // Recomputed on every appearance. After any tab tap on iOS, or on other platforms,
                // the threshold is 4.
                minItem = 4;
                if (Device.OS == TargetPlatform.iOS && _isFirstAppear)
                {
                    minItem = 15;
                }
                // IndexOf returns -1 for an item not in the collection, for example just after it
                // was cleared. That is below 2, so the banner is shown.
                int CurrentItemIdx = eventLists.IndexOf((EventListing)e.Item);
                // Hides only while moving down past the threshold. With minItem 4, item 5
                // appearing after item 4 hides the banner. Moving up brings it back only once item
                // 0 or 1 appears, and indices in between leave it unchanged.
                if (CurrentItemIdx > minItem && CurrentItemIdx > _lastItemAppearedIdx)
                {
                    stackBanner.FadeTo(0, 1000);
                    stackBanner.IsVisible = false;
                }
                else if (CurrentItemIdx < 2)
                {
                    stackBanner.IsVisible = true;
                    stackBanner.FadeTo(1, 1000);
                }
                // Saved after the decision so the next appearance can be compared with this one.
                _lastItemAppearedIdx = eventLists.IndexOf((EventListing)e.Item);
            }
            catch (Exception)
            {
                // Any failure here, such as an item that is not an EventListing, replaces the
                // whole navigation stack with the start page.
                Application.Current.MainPage = new NavigationPage(new StartPage());
            }
        }

        /// <summary>
        /// Gets the events list.
        /// </summary>
        async void GetEventsList()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                return;
            }
            // Once a later page has come back empty, no request is made and the existing
            // collection is simply re-bound as the list source.
            if (!isLastValueEmty)
            {
                try
                {
                getEventViewModel.IsLoading = true;
                // The URL and page are captured before the await so the reply can be matched
                // against the state that is current when it arrives.
                string requestedUrl = eventsUrl;
                int requestedPage = pageNo;
                bool isEventsLoaded = await getEventViewModel.GetEvents(eventsUrl, pageNo);
                // A tab change, or another load of the same page that came back first, while this
                // request awaited makes its reply stale: it is dropped and the paging state kept.
                if (requestedUrl != eventsUrl || requestedPage != pageNo)
                {
                    getEventViewModel.IsLoading = false;
                    return;
                }
                // First page with events: the list is shown and the message hidden. Items without
                // an image get the default picture here, but later pages pass every image through
                // PageHelper.GetEventImage unchanged.
                if (isEventsLoaded && pageNo < 2)
                {
                    stackListing.IsVisible = true;
                    stackMessage.IsVisible = false;
                    // Colours cycle in threes. rotator 0 goes to the default case (#1485e6, then
                    // 1), 1 gives #192249 (then 2), 2 gives #59c4f3 (then 3), and 3 falls to the
                    // default again. Because rotator starts at 0 on each page, every page's first
                    // item gets #1485e6.
                    int rotator = 0;
                    foreach (EventListing eventListing in getEventViewModel.EventsList)
                    {
                        if (!string.IsNullOrEmpty(eventListing.start_date) && !string.IsNullOrEmpty(eventListing.start_time))
                        {//timezone fix change
                            // The parsed value has no zone, so ToLocalTime treats it as UTC and
                            // converts it to device time. The text then reads as an upper-case
                            // three-letter weekday and month, a two-digit day, and a 12-hour time
                            // with AM/PM.
                            DateTime date = DateTime.Parse(eventListing.start_date + " " + eventListing.start_time);
                            DateTime localTime = date.ToLocalTime();
                            eventListing.dateTimeInfo = localTime.ToString("ddd, MMM dd").ToUpper() + ", " + localTime.ToString("h:mm tt");
                        }
                        eventListing.image = string.IsNullOrEmpty(eventListing.image) ? "eventDefaultImage.png" : PageHelper.GetEventImage(eventListing.image);
                        switch (rotator)
                        {
                            case 1:
                                eventListing.bgColor = "#192249";
                                rotator++;
                                break;
                            case 2:
                                eventListing.bgColor = "#59c4f3";
                                rotator++;
                                break;
                            default:
                                rotator = 0;
                                eventListing.bgColor = "#1485e6";
                                rotator++;
                                break;
                        }
                        eventLists.Add(eventListing);
                    }

                    listEvents.ItemsSource = eventLists;
                    // Advanced only after events were added, so the next load-more call asks for
                    // the following page.
                    pageNo++;
                    isLastValueEmty = false;
                }
                else if (isEventsLoaded)
                {
                    stackListing.IsVisible = true;
                    stackMessage.IsVisible = false;
                    int rotator = 0;
                    foreach (EventListing eventListing in getEventViewModel.EventsList)
                    {
                        if (!string.IsNullOrEmpty(eventListing.start_date) && !string.IsNullOrEmpty(eventListing.start_time))
                        {//timezone fix change
                            DateTime date = DateTime.Parse(eventListing.start_date + " " + eventListing.start_time);
                            DateTime localTime = date.ToLocalTime();
                            eventListing.dateTimeInfo = localTime.ToString("ddd, MMM dd").ToUpper() + ", " + localTime.ToString("h:mm tt");
                        }
                        // Later pages skip the default-image substitution used for the first page.
                        eventListing.image = PageHelper.GetEventImage(eventListing.image);
                        switch (rotator)
                        {
                            case 1:
                                eventListing.bgColor = "#192249";
                                rotator++;
                                break;
                            case 2:
                                eventListing.bgColor = "#59c4f3";
                                rotator++;
                                break;
                            default:
                                rotator = 0;
                                eventListing.bgColor = "#1485e6";
                                rotator++;
                                break;
                        }
                        eventLists.Add(eventListing);
                    }
                    listEvents.ItemsSource = eventLists;

                    pageNo++;
                    isLastValueEmty = false;
                }
                else if (pageNo < 2)
                {
                    // The first page came back empty, so the empty-state message replaces the
                    // list.
                    stackListing.IsVisible = false;
                    stackMessage.IsVisible = true;
                }
                else
                {
                    listEvents.ItemsSource = eventLists;
                    // A later page came back empty. This flag stops further load-more requests
                    // until a tab change clears it.
                    isLastValueEmty = true;
                }
                getEventViewModel.IsLoading = false;
                }
                catch (Exception)
                {

                    // The paging state is left unchanged here, so the next load-more call retries
                    // the same page.
                    getEventViewModel.IsLoading = false;
                    await App.Instance.Alert("Oops, too many users trying to connect, Please try again", "Message", "OK");
                   
                }
            }
            else
                listEvents.ItemsSource = eventLists;
        }

        /// <summary>
        /// To Set Headers And Messages To Notify Users Based On Selected Type From List And To Set Detaisl of Create Events
        /// </summary>
        void SetHeadersAndMessages()
        {
            // Any call clears the first-view flag. SetDefaultData and the constructor set it again
            // afterwards.
            _isFirstAppear = false;
            switch (tabSelected)
            {
                case "recommended":
                    lblNoEventMessage1.Text = "Currently we do not have any";
                    lblNoEventMessage2.Text = "recommended events for the selected";
                    lblNoEventMessage3.Text = "interests in your location";
                    btnFreeTime.IsVisible = false;
                    stackBanner.Padding = new Thickness(10, 25, 10, 25);
                    lblHeading2.Text = "Create Events";
                    lblSubHeading1.Text = "When would you like your";
                    lblSubHeading2.Text = "event to happen?";
                    // Hides both the list and the empty message so that only the create-event
                    // panel shows for this tab.
                    stackListing.IsVisible = false;
                    stackMessage.IsVisible = false;
                    stackCreateEvent.IsVisible = true;
                    break;
                case "freeTime":
                    btnFreeTime.IsVisible = true;
                    lblHeading2.Text = "Free Time Events";
                    stackBanner.Padding = new Thickness(10, 15, 10, 15);
                    // Detailed texts need both the set flag and a stored free-time record.
                    // Otherwise the prompt texts below are used.
                    if (App.IsSetFreeTime && SessionManager.UserFreeTime != null)
                    {
                        lblNoEventMessage1.Text = "No Free time events based on the input";
                        lblNoEventMessage2.Text = "parameters. Please change your input";
                        lblNoEventMessage3.Text = " parameters to view Free Time events";
                        // Each part is empty when its source is missing. Times are built only when
                        // their date exists, because the time is parsed together with that date.
                        string start_date = !string.IsNullOrEmpty(SessionManager.UserFreeTime.start_date) ?
                            DateTime.Parse(SessionManager.UserFreeTime.start_date).ToString("MMM d") : string.Empty;
                        string end_date = !string.IsNullOrEmpty(SessionManager.UserFreeTime.end_date) ?
                            DateTime.Parse(SessionManager.UserFreeTime.end_date).ToString("MMM d") : string.Empty;
                        string start_time = (!string.IsNullOrEmpty(start_date) && !string.IsNullOrEmpty(SessionManager.UserFreeTime.start_time)) ?
                            DateTime.Parse(SessionManager.UserFreeTime.start_date + " " + SessionManager.UserFreeTime.start_time).ToString("h:mm tt") : string.Empty;
                        string end_time = (!string.IsNullOrEmpty(end_date) && !string.IsNullOrEmpty(SessionManager.UserFreeTime.end_time)) ?
                            DateTime.Parse(SessionManager.UserFreeTime.end_date + " " + SessionManager.UserFreeTime.end_time).ToString("h:mm tt") : string.Empty;
                        // Filled only when the start date and start time exist. The end date or
                        // end time can still be empty, which leaves nothing beside its dash.
                        lblSubHeading1.Text = (!string.IsNullOrEmpty(start_date) && !string.IsNullOrEmpty(start_time)) ? start_date + "-" + end_date + ", " + start_time.ToUpperInvariant() + "-" + end_time.ToUpperInvariant() : string.Empty;
                        string activities = string.Empty;
                        foreach (UserFreeTimeActivity userActivity in SessionManager.UserFreeTime.user_free_time_activity)
                        {
                            activities += userActivity.activity.title + ", ";
                        }
                        activities = activities.Trim();
                        // Titles are joined with ", ". Trim drops the final space, and Remove
                        // drops the final comma, so "Hiking, Chess, " becomes "Hiking, Chess". No
                        // activities gives an empty line.
                        activities = !string.IsNullOrEmpty(activities) ? activities.Remove(activities.Length - 1) : string.Empty;
                        lblSubHeading2.Text = activities;
                        btnFreeTime.Text = "Change Free Time";
                        stackListing.IsVisible = true;
                        stackMessage.IsVisible = false;
                        stackCreateEvent.IsVisible = false;
                    }
                    else
                    {
                        // This branch does not change the list or message visibility, so whatever
                        // GetEventsList set remains.
                        lblNoEventMessage1.Text = "You don't have any Free Time";
                        lblNoEventMessage2.Text = "events yet. Set your Free Time to";
                        lblNoEventMessage3.Text = "view Free Time events";
                        lblSubHeading1.Text = "Set your free time to see";
                        lblSubHeading2.Text = "events that occur when you are free";
                        btnFreeTime.Text = "Set Free Time";
                        stackCreateEvent.IsVisible = false;
                    }
                    break;
                case "similarInterest":
                    // This case only changes the banner texts and padding. The list, message and
                    // create-event visibility are left as they were.
                    btnFreeTime.IsVisible = false;
                    stackBanner.Padding = new Thickness(10, 25, 10, 25);
                    lblHeading2.Text = "My Interest Groups";
                    lblSubHeading1.Text = "Making healthy human";
                    lblSubHeading2.Text = "connections people with similar interests";
                    break;
                default:
                    // All-events texts. The first and third message lines are blanked so only the
                    // middle line shows when the list is empty.
                    btnFreeTime.IsVisible = false;
                    stackBanner.Padding = new Thickness(10, 15, 10, 15);
                    lblHeading2.Text = "Browse All Events";
                    lblSubHeading1.Text = "Explore additional";
                    lblSubHeading2.Text = "interests make additional connections";
                    lblNoEventMessage1.Text = string.Empty;
                    lblNoEventMessage2.Text = "Looks like there are no events yet";
                    lblNoEventMessage3.Text = string.Empty;
                    stackListing.IsVisible = true;
                    stackMessage.IsVisible = false;
                    stackCreateEvent.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// To Set Gesture for Top Tabs
        /// </summary>
        /// <param name="tab">Tab.</param>
        /// <param name="lbl">LBL.</param>
        /// <param name="eventsBox">Events box.</param>
        void TabPageGesture(ContentView tab, Label lbl, BoxView eventsBox)
        {
            // All three labels and underline boxes are reset first, so after the call exactly one
            // tab is highlighted, whichever is passed in.
            lblAllEvents.TextColor = Color.FromHex("#56596b");
            lblRecommendedEvents.TextColor = Color.FromHex("#56596b");
            lblFreeTimeEvents.TextColor = Color.FromHex("#56596b");

            lbl.TextColor = Color.FromHex("#1485e6");

            AllEventsBox.BackgroundColor = Color.Transparent;
            RecommendedEventsBox.BackgroundColor = Color.Transparent;
            FreeTimeEventsBox.BackgroundColor = Color.Transparent;

            eventsBox.BackgroundColor = Color.FromHex("#1485e6");
        }

        /// <summary>
        /// To Show FreeTimePage On Set/Change Free Time Buttom Clicked
        /// </summary>
        async void SetFreeTime_Clicked(object sender, EventArgs e)
        {

            if (_tapCount >= 1)
            {
                return;
            }
            _tapCount = 1;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                _tapCount = 0;
                return;
            }
            // Opens the date and free-time selection page under the same shared tap guard.
            await Navigation.PushModalAsync(new SelectEventDatePage());
            _tapCount = 0;
        }
    }
}
