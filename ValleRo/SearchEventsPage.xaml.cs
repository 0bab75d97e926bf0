/*
 * A search-as-you-type page for events. Once the trimmed entry text reaches three characters, the
 * text-changed handler resets paging and calls GetEventsList, and the list's load-more command
 * calls the same method for the next page. The two share searchvalue, pageNo, eventLists and two
 * flags: isSearchedValue keeps one search in flight at a time, and isLastValueEmty stops paging
 * after an empty later page. Tapping a result opens its detail page modally, and a shared tap
 * counter blocks repeat taps during navigation.
 */
using System;

using Xamarin.Forms;
using Plugin.Connectivity;
using System.Collections.ObjectModel;

namespace ValleRo
{
    public partial class SearchEventsPage : BaseContentPage
    {
        #region Fields

        /// <summary>
        /// Holds 0 or 1 and is set to 1 while a back, close or event tap is handled, so repeat taps
        /// are ignored. All three handlers share it, so a pending tap on one also blocks the
        /// others.
        /// </summary>
        int _tapCount;

        /// <summary>
        /// Text of the current search; GetEventsList compares it with the text captured when the
        /// request started, and with the entry text once it finishes.
        /// </summary>
        string searchvalue = string.Empty;

        /// <summary>
        /// The next page to request: a new search resets it to 1, and it rises by one after each
        /// page that returns results, so 1 means nothing is loaded yet.
        /// </summary>
        private int pageNo = 1;

        /// <summary>
        /// Reused as the list's ItemsSource for all pages; it is cleared only when a new search
        /// starts.
        /// </summary>
        readonly ObservableCollection<EventListing> eventLists = new ObservableCollection<EventListing>();

        readonly GetEventsViewModel getEventViewModel;

        /// <summary>
        /// Set when a page after the first returns no results; while it is set, load-more calls
        /// fetch nothing. A new search clears it.
        /// </summary>
        bool isLastValueEmty;

        /// <summary>
        /// True while a search is running, so edits during that time do not start a second one;
        /// the text they leave is searched once it returns.
        /// </summary>
        bool isSearchedValue = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Description: The SearchEventsPage class constructor.
		/// </summary>
		public SearchEventsPage()
        {
            InitializeComponent();
            this.getEventViewModel = ServiceContainer.Resolve<GetEventsViewModel>();
            // The view model carries IsLoading, which this page sets around requests and
            // navigation.
            BindingContext = getEventViewModel;
            // Load-more reuses the current searchvalue and pageNo, so scrolling fetches the next
            // page of the same search.
            listEvents.LoadMoreCommand = new Command(GetEventsList);
            isLastValueEmty = false;
		}

        #endregion

        #region Override methods

        protected override void OnAppearing()
        {
        }

        #endregion

        #region Events

        /// <summary>
        /// Description: Called when button back event tapped.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        async void Back_Tapped(object sender, EventArgs e)
        {
            // The counter is set before the await and cleared after it, so taps during the modal
            // pop do nothing.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                await Navigation.PopModalAsync();
                _tapCount = 0;
            }
        }

        /// <summary>
        /// Description: Called when travelerse search enter.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        private void EntrySearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text hides both the results and the no-results message but leaves eventLists
            // and pageNo as they are; the next search resets them.
            if (e.NewTextValue == string.Empty)
            {
                stackListing.IsVisible = false;
                stackMessage.IsVisible = false;
                return;
            }
            if (txtUser.Text.TrimStart().Length < 1)
            {
                txtUser.Text = string.Empty;
                return;
            }
            else
            {
                // Leading spaces are dropped from the field itself. For example, '  abc' becomes
                // 'abc', whose length of 3 is enough to search, while 'ab' starts nothing and
                // earlier results stay shown.
                txtUser.Text = txtUser.Text.TrimStart();
                if (txtUser.Text.Length >= 3 && !isSearchedValue)
                {
                    // A new search starts at page 1 with an empty list and paging re-enabled.
                    // searchvalue fixes the text that every later page of this search will use.
                    eventLists.Clear();
                    pageNo = 1;
                    isLastValueEmty = false;
                    searchvalue = txtUser.Text;
                    isSearchedValue = true;
                    GetEventsList();
                }
            }
        }

        /// <summary>
        /// Clearing the text goes through the text-changed handler's empty-text branch, which hides
        /// the results.
        /// </summary>
        private void CloseIcon_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                txtUser.Text = string.Empty;
                _tapCount = 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads page pageNo for searchvalue. The first page replaces the results; later pages
        /// append. Every path but a stale reply's clears isSearchedValue so typing can start a new
        /// search; a stale reply leaves it to the newer load.
        /// </summary>
        async void GetEventsList()
        {
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!isLastValueEmty)
                    {
                        getEventViewModel.IsLoading = true;
                        // Captured before the await, so the reply can be matched to the search and
                        // page that asked for it.
                        var requestedValue = searchvalue;
                        var requestedPage = pageNo;
                        var res = await getEventViewModel.GetSearchEvents(pageNo, searchvalue);
                        // A new search, or another load of the same page that finished first, has
                        // moved searchvalue or pageNo on meanwhile: this reply is stale and adds
                        // nothing.
                        if (requestedValue != searchvalue || requestedPage != pageNo)
                            return;
                        // With results, the first page and later pages are handled alike: each
                        // item is formatted and appended, pageNo advances and both flags are
                        // cleared.
                        if (res && pageNo < 2)
                        {
                            stackListing.IsVisible = true;
                            stackMessage.IsVisible = false;
                            int index = 0;
                            foreach (var item in getEventViewModel.EventsList)
                            {
                                if (!string.IsNullOrEmpty(item.start_date) && !string.IsNullOrEmpty(item.start_time))
                                {
                                    // The date and time are joined and parsed with the current
                                    // culture. A value without an offset has Unspecified kind,
                                    // which ToLocalTime treats as UTC. The display shows the
                                    // abbreviated weekday and month in capitals, the two-digit
                                    // day, and then a 12-hour time with AM or PM.
                                    var convertLocalTime = DateTime.Parse(item.start_date + " " + item.start_time);
                                    var localTime = convertLocalTime.ToLocalTime();
                                    item.dateTimeInfo = localTime.ToString("ddd, MMM dd").ToUpper() + ", " + localTime.ToString("h:mm tt");
                                }
                                // Items without an image name get the bundled default image file.
                                item.image = string.IsNullOrEmpty(item.image) ? "eventDefaultImage.png" : PageHelper.GetEventImage(item.image);
                                // Colours cycle in threes. Index 0 takes the default case
                                // (#1485e6) and becomes 1, then 1 gives #192249 and 2 gives
                                // #59c4f3, and 3 falls to the default again. The counter restarts
                                // at 0 for each call, so every page begins with #1485e6.
                                switch (index)
                                {
                                    case 1:
                                        item.bgColor = "#192249";
                                        index++;
                                        break;
                                    case 2:
                                        item.bgColor = "#59c4f3";
                                        index++;
                                        break;
                                    default:
                                        index = 0;
                                        item.bgColor = "#1485e6";
                                        index++;
                                        break;
                                }
                                eventLists.Add(item);
                            }
                            listEvents.ItemsSource = eventLists;
                            // pageNo advances only here and in the next branch, so a page whose
                            // load threw is requested again on the next load-more.
                            pageNo++;
                            isLastValueEmty = false;
                            isSearchedValue = false;
                        }
                        else if (res)
                        {
                            stackListing.IsVisible = true;
                            stackMessage.IsVisible = false;
                            var index = 0;
                            foreach (var item in getEventViewModel.EventsList)
                            {
                                if (!string.IsNullOrEmpty(item.start_date) && !string.IsNullOrEmpty(item.start_time))
                                {
                                    var convertLocalTime = DateTime.Parse(item.start_date + " " + item.start_time);
                                    var localTime = convertLocalTime.ToLocalTime();
                                    item.dateTimeInfo = localTime.ToString("ddd, MMM dd").ToUpper() + ", " + localTime.ToString("h:mm tt");
                                }
                                item.image = string.IsNullOrEmpty(item.image) ? "eventDefaultImage.png" : PageHelper.GetEventImage(item.image);
                                switch (index)
                                {
                                    case 1:
                                        item.bgColor = "#192249";
                                        index++;
                                        break;
                                    case 2:
                                        item.bgColor = "#59c4f3";
                                        index++;
                                        break;
                                    default:
                                        index = 0;
                                        item.bgColor = "#1485e6";
                                        index++;
                                        break;
                                }
                                eventLists.Add(item);
                            }
                            listEvents.ItemsSource = eventLists;
                            pageNo++;
                            isLastValueEmty = false;
                            isSearchedValue = false;
                        }
                        else if (!res && pageNo < 2)
                        {
                            stackListing.IsVisible = false;
                            stackMessage.IsVisible = true;
                            isSearchedValue = false;
                        }
                        else
                        {
                            // A later page with no results ends paging for this search.
                            listEvents.ItemsSource = eventLists;
                            isLastValueEmty = true;
                            isSearchedValue = false;
                        }
                        getEventViewModel.IsLoading = false;
                    }
                    else
                    {
                        // Paging has already ended for this search: the same collection is
                        // reassigned and the in-flight flag is cleared.
                        listEvents.ItemsSource = eventLists;
                        isSearchedValue = false;
                    }
                }
                else
                {
                    App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    isSearchedValue = false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a date that cannot be parsed, clears the loading flag,
                // lets a new search start and shows an error; items added before the failure stay
                // in the list.
                getEventViewModel.IsLoading = false;
                isSearchedValue = false;
                App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
            // Text typed while the search ran started no search of its own; it is searched now.
            if (txtUser.Text != searchvalue)
                EntrySearch_TextChanged(txtUser, new TextChangedEventArgs(searchvalue, txtUser.Text));
        }

        /// <summary>
        /// Description: Called when events item tapped.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        async void Event_Tapped(object sender, EventArgs e)
        {
            if (_tapCount < 1)
            {
                _tapCount = 1;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                    return;
                }
                getEventViewModel.IsLoading = true;
                // The tapped element is a Button whose ClassId holds the event id as text; an
                // empty ClassId opens nothing.
                var item = (Button)sender;
                if (!string.IsNullOrEmpty(item.ClassId))
                {
                    // IsLoading stays set until the detail page has been pushed.
                    await Navigation.PushModalAsync(new EventDetailPage(Convert.ToInt32(item.ClassId)));
                    getEventViewModel.IsLoading = false;
                    _tapCount = 0;
                }
                else
                {
                    getEventViewModel.IsLoading = false;
                    _tapCount = 0;
                }
            }
        }
        #endregion

    }

}
