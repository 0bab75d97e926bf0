/*
 * Backs the screens for creating and editing an event, setting free time, viewing an event's
 * likes, comments, attendees and attendance, and paging notifications. The bindable properties
 * hold the form, and Validate and ValidateRSVP gate it. GetEventData or GetFreeTimeEventData then
 * turns the form into a payload with local-offset timestamps, which CreateEvent or SetFreeTime
 * send before navigating away. TappedEventId keys every detail, comment, like and attendance call,
 * and GetEventDetail must fill EventDetailList before EditComment can patch it. One _tapCount
 * latch is shared by NextEvent, CreateEvent, SetFreeTime and the calendar sync, and GetCalendar
 * supplies the calendar that sync uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using IO.Swagger.Model;
using Newtonsoft.Json;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Settings;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Create event view model.
    /// </summary>
    public class CreateEventViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Device calendar used by Submit_Calender_Event and Remove_Calendar_Event. Only
        /// GetCalendar assigns it, by finding or creating the calendar with the fixed name, so the
        /// sync methods act on whatever it last set.
        /// </summary>
        private Calendar _calendar;
        /// <summary>
        /// Working calendar entry. The sync methods store the matched entry here, or a new one,
        /// between looking it up and writing or deleting it.
        /// </summary>
        private CalendarEvent _event;

        /// <summary>
        /// The tap count. Used to prevent multiple taps on the buttons.
        /// </summary>
        private int _tapCount;
        private string name;
        private string city;
        private string state;
        private string country;
        /// <summary>
        /// Backing field of EventLocation, which GetEventData sends as event_location alongside the
        /// city, state and country split from App.EventLocation.
        /// </summary>
        private string eventLocation;
        private string organizer;
        private string startDateTime;
        private string endDateTime;
        private string eventDateTimeInfo;
        private string description;
        /// <summary>
        /// Backing field of LabelInterests. It holds either the joined interest titles or the
        /// placeholder "Interests".
        /// </summary>
        private string interest;
        private string goingButtonText;
        private bool isGoingButtonVisible;
        /// <summary>
        /// Backing field of MaxRSVPDate. SetEventDate copies the event start date into it.
        /// </summary>
        private DateTime maxRSVPDate;
        private DateTime eventFromDate;
        private DateTime currentDate;
        private TimeSpan eventFromTime;
        private DateTime eventToDate;
        private TimeSpan eventToTime;
        private DateTime rsvpCloseDate;
        /// <summary>
        /// The RSVP limit is kept as text. ValidateRSVP checks that it is digits worth at least 1,
        /// and the update path converts it to int only after that check.
        /// </summary>
        private string rsvpLimit;
        private List<GroupsResponse> _groupsList;
        /// <summary>
        /// Starts true and is read only by the constructor's like-state branch. LikeEvent decides
        /// the icons from the service response instead.
        /// </summary>
        private bool is_like = true;
        private List<InterestActivity> userIntrestsList;
        private List<CommentResponse> commentList;
        private List<ResponseArray> userList;
        private List<EventDetailResponse> eventDetailList;
        /// <summary>
        /// Set once in the constructor and readonly, so every UserService call of this instance
        /// goes through the same object.
        /// </summary>
        private readonly IUserService userService;
        private Color labelSmallInterestTextColor;
        private bool isLikeIconVisible;
        private bool isLikedIconVisible;
        private Color labelLikeColor;
        private string eventLikes;
        /// <summary>
        /// GUID-based name of the uploaded event image. CreateEvent sets it when image bytes exist,
        /// GetEventData turns it into "name.png", and ClearFields empties it.
        /// </summary>
        private string uniqueImageName;

        #endregion

        #region Public Variables

        /// <summary>
        /// Set when the add-to-calendar prompt has been shown. Submit_Calender_Event asks only
        /// while it is false, and a confirmed attendance clears it again.
        /// </summary>
        public bool IsCalendarPermissionAsked;

        /// <summary>
        /// Written by SetEventGoingButton. It is empty at the start of each call, and becomes "Yes"
        /// or "No" only when RSVP is closed and the user is not going.
        /// </summary>
        public string RsvpLimitReached;

        /// <summary>
        /// Compared with rsvpLimitNumber in SetEventGoingButton. A going count at or above the
        /// limit yields RsvpLimitReached "Yes".
        /// </summary>
        public int membersCountGoingEvent;

        public string UserImage;

        public int rsvpLimitNumber;

        public string eventImage;

        /// <summary>
        /// Appended to the detail link that Submit_Calender_Event writes into the calendar entry's
        /// description.
        /// </summary>
        public string eventId;

        /// <summary>
        /// Next notification page to request. It starts at 1, and SetNotificationList advances it
        /// only after a non-empty page, which is why its first-page branches test pageNotifications
        /// &lt; 2.
        /// </summary>
        public int pageNotifications = 1;

        /// <summary>
        /// Start of the window searched for an existing calendar entry, and the start written into
        /// it. eventEndDate closes the same window.
        /// </summary>
        public DateTime eventStartDate;

        public DateTime eventEndDate;

        public string eventDescription;

        public string eventLocationData;

        /// <summary>
        /// Calendar entries are matched by exact name against this value trimmed, and are written
        /// with it untrimmed.
        /// </summary>
        public string eventName;

        public bool IsEditableEvent;

        /// <summary>
        /// Must be true for SetFreeTime to send an update once free time exists. ClearFields resets
        /// it to false, so an unchanged form gets "Update values to save."
        /// </summary>
        public bool isValueUpdated;

        /// <summary>
        /// This flag and the next three record that each picker was used. Validate refuses to
        /// proceed until all four are true, and ClearFields sets all four so its defaults count as
        /// chosen.
        /// </summary>
        public bool isStartDateSelected;

        public bool isEndDateSelected;

        public bool isStartTimeSelected;

        public bool isEndTimeSelected;

        /// <summary>
        /// Checked first by ValidateRSVP. ClearFields sets it false, so each new event needs an
        /// explicit close-date pick.
        /// </summary>
        public bool isRsvpDateSelected;

        public bool IsCommentList;

        public bool IsProfileScreen;

        public bool IsGroupDetailPage;

        /// <summary>
        /// Holds the comment the service returned from the last successful SetEventComment call.
        /// </summary>
        public PostCommentResponse commentResponse;

        /// <summary>
        /// Local like count shown in EventLikes. LikeEvent moves it by one per toggle after
        /// comparing it with the server's likes_count.
        /// </summary>
        public int numberLikes;

        /// <summary>
        /// Event id placed in the detail, cancelled-detail, comments, attendees, like, attendance
        /// and update URLs, so it must be set before any of those calls.
        /// </summary>
        public int TappedEventId;

        public int TappedGroupId;

        /// <summary>
        /// Sent as is_public by GetEventData and copied into the update body. The constructor sets
        /// it true.
        /// </summary>
        public bool isPublicEvent = true;

        /// <summary>
        /// List of selected interests in create event screen.
        /// </summary>
        public List<SetInterest> SelectedCreateInterests;

        /// <summary>
        /// List of selected interests in select interest event screen.
        /// </summary>
        public List<InterestActivity> listSelectedInterest;

        /// <summary>
        /// List of selected groups in create event screen.
        /// </summary>
        public List<SelectedGroup> SelectedGroupList;

        /// <summary>
        /// Buffer for one page of raw notifications. GetNotifications appends to it, and
        /// SetNotificationList clears it after converting the rows.
        /// </summary>
        public ObservableCollection<NotificationResponseObject> NotificationsList;

        /// <summary>
        /// Accumulates converted notification rows across pages. It is never cleared in this class,
        /// so rows already loaded stay listed as more pages arrive.
        /// </summary>
        public ObservableCollection<NotificationDetail> tempNotificationList;

        public Stream eventImageStream;

        #endregion

        #region Commands

        /// <summary>
        /// The command for load more notifications.
        /// </summary>
        public ICommand LoadMoreNotifications { get; private set; }

        /// <summary>
        /// The command for the next button.
        /// </summary>
        public ICommand NextClick { get; private set; }

        /// <summary>
        /// Runs SetEventDate, which, after Validate and an interest check, builds
        /// EventDateTimeInfo, sets MaxRSVPDate and closes the modal.
        /// </summary>
        public ICommand SetClick { get; private set; }

        /// <summary>
        /// Runs SaveFreeTimeEvent, which requires valid dates and at least five interests before
        /// SetFreeTime sends anything.
        /// </summary>
        public ICommand SaveClick { get; private set; }

        /// <summary>
        /// Runs CreateEvent, which either posts a new event or updates the one in TappedEventId,
        /// depending on the active page.
        /// </summary>
        public ICommand CreateClick { get; private set; }

        /// <summary>
        /// Runs LikeEvent, which toggles the like on TappedEventId and adjusts the local count.
        /// </summary>
        public ICommand LikeEventClick { get; private set; }

        public ICommand EventGoingClick { get; private set; }

        #endregion

        #region Property Declarations

        private ObservableCollection<NotificationDetail> notificationsListItems;

        /// <summary>
        /// Every property in this region stores into its field and raises OnPropertyChanged with
        /// its own name as a string literal, even when the value is unchanged. Renaming a property
        /// without changing its literal stops bound views from updating.
        /// </summary>
        public ObservableCollection<NotificationDetail> NotificationsListItems
        {
            get { return notificationsListItems; }
            set
            {
                notificationsListItems = value;
                this.OnPropertyChanged("NotificationsListItems");
            }
        }

        private bool isNotificationVisible;

        /// <summary>
        /// SetNotificationList sets IsNotificationVisible and IsNotificationEmptyVisible as an
        /// opposite pair, showing either the list or the empty state.
        /// </summary>
        public bool IsNotificationVisible
        {
            get
            {
                return isNotificationVisible;
            }
            set
            {
                isNotificationVisible = value;
                this.OnPropertyChanged("IsNotificationVisible");
            }
        }

        private bool isNotificationEmptyVisible;

        public bool IsNotificationEmptyVisible
        {
            get
            {
                return isNotificationEmptyVisible;
            }
            set
            {
                isNotificationEmptyVisible = value;
                this.OnPropertyChanged("IsNotificationEmptyVisible");
            }
        }

        /// <summary>
        /// Gets or sets going button text.
        /// </summary>
        /// <value>
        /// The get going button text.
        /// </value>
        public string GoingButtonText
        {
            get
            {
                return goingButtonText;
            }
            set
            {
                goingButtonText = value;
                this.OnPropertyChanged("GoingButtonText");
            }
        }

        /// <summary>
        /// Gets or sets visibility of going button.
        /// </summary>
        /// <value>
        /// The visibility of going button.
        /// </value>
        public bool IsGoingButtonVisible
        {
            get
            {
                return isGoingButtonVisible;
            }
            set
            {
                isGoingButtonVisible = value;
                this.OnPropertyChanged("IsGoingButtonVisible");
            }
        }

        /// <summary>
        /// Gets or sets the user selected interests list.
        /// </summary>
        /// <value>
        /// The UserIntrestsList.
        /// </value>
        public List<InterestActivity> UserIntrestsList
        {
            get
            {
                return userIntrestsList;
            }
            set
            {
                userIntrestsList = value;
                this.OnPropertyChanged("UserIntrestsList");
            }
        }

        /// <summary>
        /// Gets or sets the event detail list.
        /// </summary>
        /// <value>
        /// The EventDetailList.
        /// </value>
        public List<EventDetailResponse> EventDetailList
        {
            get
            {
                return eventDetailList;
            }
            // EditComment looks up comments only in element 0 of this list, so it depends on
            // GetEventDetail or GetCancelledEventDetail having filled it.
            set
            {
                eventDetailList = value;
                this.OnPropertyChanged("EventDetailList");
            }
        }

        /// <summary>
        /// Gets or sets the comment list.
        /// </summary>
        /// <value>
        /// The CommentList.
        /// </value>
        public List<CommentResponse> CommentList
        {
            get
            {
                return commentList;
            }
            set
            {
                commentList = value;
                this.OnPropertyChanged("CommentList");
            }
        }

        /// <summary>
        /// Gets or sets the user list.
        /// </summary>
        /// <value>
        /// The UserList.
        /// </value>
        public List<ResponseArray> UserList
        {
            get
            {
                return userList;
            }
            set
            {
                userList = value;
                this.OnPropertyChanged("UserList");
            }
        }

        /// <summary>
        /// Gets or sets number of likes.
        /// </summary>
        /// <value>
        /// The EventLikes.
        /// </value>
        public string EventLikes
        {
            get
            {
                return eventLikes;
            }
            // Text such as "1 like" or "3 likes", built from numberLikes by the constructor and by
            // LikeEvent.
            set
            {
                eventLikes = value;
                this.OnPropertyChanged("EventLikes");
            }
        }

        /// <summary>
        /// Gets or sets whether like icon visibility.
        /// </summary>
        /// <value>
        /// The IsLikeIconVisible.
        /// </value>
        public bool IsLikeIconVisible
        {
            get
            {
                return isLikeIconVisible;
            }
            set
            {
                isLikeIconVisible = value;
                this.OnPropertyChanged("IsLikeIconVisible");
            }
        }

        /// <summary>
        /// Gets or sets whether liked icon visibility.
        /// </summary>
        /// <value>
        /// The IsLikedIconVisible.
        /// </value>
        public bool IsLikedIconVisible
        {
            get
            {
                return isLikedIconVisible;
            }
            set
            {
                isLikedIconVisible = value;
                this.OnPropertyChanged("IsLikedIconVisible");
            }
        }

        /// <summary>
        /// Gets or sets the label number of likes color.
        /// </summary>
        /// <value>
        /// The LabelLikeColor.
        /// </value>
        public Color LabelLikeColor
        {
            get
            {
                return labelLikeColor;
            }
            set
            {
                labelLikeColor = value;
                this.OnPropertyChanged("LabelLikeColor");
            }
        }

        /// <summary>
        /// Gets or sets the Groups List.
        /// </summary>
        /// <value>
        /// The GroupList.
        /// </value>
        public List<GroupsResponse> GroupList
        {
            get
            {
                return _groupsList;
            }
            // GetAllGroups replaces this with each fetched page rather than appending to it.
            set
            {
                _groupsList = value;
                this.OnPropertyChanged("GroupList");
            }
        }

        /// <summary>
        /// Gets or sets the RSVP close date.
        /// </summary>
        /// <value>
        /// The RsvpCloseDate.
        /// </value>
        public DateTime RsvpCloseDate
        {
            get
            {
                return rsvpCloseDate;
            }

            // The constructor sets this to today's midnight. GetEventData sends it as "yyyy-MM-dd
            // HH:mm:ss" with no UTC offset, unlike the start and end times.
            set
            {
                rsvpCloseDate = value;
                this.OnPropertyChanged("RsvpCloseDate");
            }
        }

        /// <summary>
        /// Gets or sets the RSVP limit.
        /// </summary>
        /// <value>
        /// The RsvpLimit.
        /// </value>
        public string RsvpLimit
        {
            get
            {
                return rsvpLimit;
            }

            // ValidateRSVP validates this after trimming, while GetEventData sends the stored
            // string as rsvp_limit.
            set
            {
                rsvpLimit = value;
                this.OnPropertyChanged("RsvpLimit");
            }
        }

        /// <summary>
        /// Gets or sets the event from date.
        /// </summary>
        /// <value>
        /// The EventFromDate.
        /// </value>
        public DateTime EventFromDate
        {
            get
            {
                return eventFromDate;
            }

            set
            {
                eventFromDate = value;
                this.OnPropertyChanged("EventFromDate");
            }
        }

        /// <summary>
        /// Gets or sets the maximum RSVP date.
        /// </summary>
        /// <value>
        /// The MaxRSVPDate.
        /// </value>
        public DateTime MaxRSVPDate
        {
            get
            {
                return maxRSVPDate;
            }

            // The constructor starts this at today, and SetEventDate sets it to EventFromDate.
            set
            {
                maxRSVPDate = value;
                this.OnPropertyChanged("MaxRSVPDate");
            }
        }

        /// <summary>
        /// Gets or sets the current date time.
        /// </summary>
        /// <value>
        /// The CurrentDateTime.
        /// </value>
        public DateTime CurrentDateTime
        {
            get
            {
                return currentDate;
            }

            set
            {
                currentDate = value;
                this.OnPropertyChanged("CurrentDateTime");
            }
        }

        /// <summary>
        /// Gets or sets the label interests.
        /// </summary>
        /// <value>
        /// The Interests.
        /// </value>
        public string LabelInterests
        {
            get
            {
                return interest;
            }

            // SetInterestLabel, SetInterests and ClearFields write this. The placeholder
            // "Interests" is paired with a transparent LabelSmallInterestTextColor, and real
            // titles with a visible color.
            set
            {
                interest = value;
                this.OnPropertyChanged("LabelInterests");
            }
        }

        /// <summary>
        /// Gets or sets the event from time.
        /// </summary>
        /// <value>
        /// The EventFromTime.
        /// </value>
        public TimeSpan EventFromTime
        {
            get
            {
                return eventFromTime;
            }

            // Time of day of the start. GetEventData, GetFreeTimeEventData and the display
            // builders join it to EventFromDate, and Validate compares it with the clock when the
            // start date is today.
            set
            {
                eventFromTime = value;
                this.OnPropertyChanged("EventFromTime");
            }
        }

        /// <summary>
        /// Gets or sets the event to time.
        /// </summary>
        /// <value>
        /// The EventToTime.
        /// </value>
        public TimeSpan EventToTime
        {
            get
            {
                return eventToTime;
            }

            set
            {
                eventToTime = value;
                this.OnPropertyChanged("EventToTime");
            }
        }

        /// <summary>
        /// Gets or sets the event to date.
        /// </summary>
        /// <value>
        /// The EventToDate.
        /// </value>
        public DateTime EventToDate
        {
            get
            {
                return eventToDate;
            }

            set
            {
                eventToDate = value;
                this.OnPropertyChanged("EventToDate");
            }
        }

        /// <summary>
        /// Gets or sets the name of the event.
        /// </summary>
        /// <value>
        /// The EventName.
        /// </value>
        public string EventName
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                this.OnPropertyChanged("EventName");
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The State.
        /// </value>
        public string State
        {
            get
            {
                return state;
            }

            // GetEventData overwrites City, State and Country from App.EventLocation each time it
            // runs, so values set here directly do not reach the payload.
            set
            {
                state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Gets or sets the label color of small interest text.
        /// </summary>
        /// <value>
        /// The LabelSmallInterestTextColor.
        /// </value>
        public Color LabelSmallInterestTextColor
        {
            get
            {
                return labelSmallInterestTextColor;
            }
            set
            {
                labelSmallInterestTextColor = value;
                this.OnPropertyChanged("LabelSmallInterestTextColor");
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The Country.
        /// </value>
        public string Country
        {
            get
            {
                return country;
            }

            set
            {
                country = value;
                this.OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The City.
        /// </value>
        public string City
        {
            get
            {
                return city;
            }

            set
            {
                city = value;
                this.OnPropertyChanged("City");
            }
        }

        /// <summary>
        /// Gets or sets the organizer.
        /// </summary>
        /// <value>
        /// The Organizer.
        /// </value>
        public string Organizer
        {
            get
            {
                return organizer;
            }

            set
            {
                organizer = value;
                this.OnPropertyChanged("Organizer");
            }
        }

        /// <summary>
        /// Gets or sets the event start date time.
        /// </summary>
        /// <value>
        /// The StartDateTime.
        /// </value>
        public string StartDateTime
        {
            get
            {
                return startDateTime;
            }

            set
            {
                startDateTime = value;
                this.OnPropertyChanged("StartDateTime");
            }
        }

        /// <summary>
        /// Gets or sets the event end date time.
        /// </summary>
        /// <value>
        /// The EndDateTime.
        /// </value>
        public string EndDateTime
        {
            get
            {
                return endDateTime;
            }

            set
            {
                endDateTime = value;
                this.OnPropertyChanged("EndDateTime");
            }
        }

        /// <summary>
        /// Gets or sets the event start and end date time.
        /// </summary>
        /// <value>
        /// The EventDateTimeInfo.
        /// </value>
        public string EventDateTimeInfo
        {
            get
            {
                return eventDateTimeInfo;
            }

            // Built by SetEventDate and NextEvent from the picked dates and times. Nothing in this
            // class reads it back.
            set
            {
                eventDateTimeInfo = value;
                this.OnPropertyChanged("EventDateTimeInfo");
            }
        }

        /// <summary>
        /// Gets or sets the event location.
        /// </summary>
        /// <value>
        /// The EventLocation.
        /// </value>
        public string EventLocation
        {
            get
            {
                return eventLocation;
            }

            set
            {
                eventLocation = value;
                this.OnPropertyChanged("EventLocation");
            }
        }

        /// <summary>
        /// Gets or sets the event description.
        /// </summary>
        /// <value>
        /// The Description.
        /// </value>
        public string Description
        {
            get
            {
                return description;
            }

            // CreateEvent refuses an empty value, and GetEventData trims it before sending.
            set
            {
                description = value;
                this.OnPropertyChanged("Description");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ValleRo.CreateEventViewModel"/> class.
        /// </summary>
        public CreateEventViewModel()
        {
            // Calls go through two services: this UserService for interests, sign-out, creating
            // events, free time, groups and notifications, and a new MainServices per call for
            // comments, likes, attendance, attendees, details and updates.
            this.userService = new UserService();
            // All four dates start at today's midnight. EventFromTime and EventToTime stay at zero
            // and the four selected flags stay false, so Validate blocks saving until the pickers
            // set those flags or ClearFields runs.
            this.EventFromDate = DateTime.Now.Date;
            this.MaxRSVPDate = DateTime.Now.Date;
            this.EventToDate = DateTime.Now.Date;
            this.RsvpCloseDate = DateTime.Now.Date;
            // Command calls these async void methods without awaiting them. CreateEvent and
            // NextEvent latch _tapCount against repeat taps, as does SaveClick through
            // SetFreeTime; SetClick and LikeEventClick have no such guard.
            this.NextClick = new Command(this.NextEvent);
            this.SetClick = new Command(this.SetEventDate);
            this.CreateClick = new Command(this.CreateEvent);
            this.SaveClick = new Command(this.SaveFreeTimeEvent);
            this.LikeEventClick = new Command(this.LikeEvent);
            // The same method serves the first load and every later page, because
            // GetNotificationList always requests pageNotifications.
            this.LoadMoreNotifications = new Command(this.GetNotificationList);
            this.IsProfileScreen = false;
            this.IsEditableEvent = false;
            this.isPublicEvent = true;
            // These lists are created once here. ClearFields and SetInterests empty them in place
            // rather than replacing them, so any other holder of the references sees the clears.
            this.SelectedCreateInterests = new List<SetInterest>();
            this.listSelectedInterest = new List<InterestActivity>();
            this.SelectedGroupList = new List<SelectedGroup>();
            this.UserIntrestsList = new List<InterestActivity>();
            this.NotificationsList = new ObservableCollection<NotificationResponseObject>();
            tempNotificationList = new ObservableCollection<NotificationDetail>();
            // The transparent color and the "Interests" text form the empty-selection state that
            // SetInterestLabel and ClearFields also restore.
            this.LabelSmallInterestTextColor = Color.Transparent;
            this.LabelInterests = "Interests";
            this.CurrentDateTime = DateTime.Now.Date;

            // The like and liked icons are mutually exclusive. A positive count picks between them
            // by is_like and shows a white "N likes" label; otherwise the like icon shows and the
            // count label is transparent.
            if (this.numberLikes > 0)
            {
                if (is_like)
                {
                    this.IsLikeIconVisible = false;
                    this.IsLikedIconVisible = true;
                }
                else
                {
                    this.IsLikeIconVisible = true;
                    this.IsLikedIconVisible = false;
                }

                this.LabelLikeColor = Color.FromHex("#fff");
                this.EventLikes = this.numberLikes.ToString() + " likes";
            }
            else
            {
                this.LabelLikeColor = Color.Transparent;
                this.IsLikeIconVisible = true;
                this.IsLikedIconVisible = false;
            }
        }

        /// <summary>
        /// Sets the user interest based on user selection.
        /// </summary>
        /// <param name="list">List of intersts.</param>
        public async void SetUserInterest(SetInterestData list)
        {
            // Posts the chosen interests, then routes by App.UserPageType. When offline it alerts;
            // without a token it returns without alerting or touching IsLoading.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    try
                    {
                        this.IsLoading = true;

                        NSServiceManager.ResponseData<ServiceResponse<List<SetInterestResponse>>> serviceResponse = await this.userService.SetUserInterest(App.ServerUrl + "/api/setuserinterests/", list);

                        if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 200)
                        {
                            // From the interest page, a fresh NavigationPage on the profile tab
                            // replaces the whole stack. App.UserPageType is set to "Interest", so
                            // the next call takes the other branch.
                            if (App.UserPageType == "UserIntrestPage")
                            {
                                Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Profile));
                                this.IsLoading = false;
                                App.UserPageType = "Interest";
                            }
                            else
                            {
                                // Any other caller continues to the location search modal, opened
                                // with "location". IsLoading is cleared only after the push
                                // completes.
                                await this.Navigation.PushModalAsync(new SearchLocationPage("location", false));
                                this.IsLoading = false;
                            }
                        }
                        else if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 111)
                        {
                            // Status 111 shows the first non-field error the service returned.
                            await App.Instance.Alert(serviceResponse.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                            this.IsLoading = false;
                        }
                        else
                        {
                            await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            this.IsLoading = false;
                        }
                    }
                    catch (Exception)
                    {
                        this.IsLoading = false;
                    }
                    // This runs after every outcome of the try, including a caught exception, so
                    // IsLoading always ends false on the token path.
                    this.IsLoading = false;
                }
                else
                {
                    return;
                }
            }
            else
            {
                await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                this.IsLoading = false;
                return;
            }
        }

        /// <summary>
        /// Validates the RSVP.
        /// </summary>
        /// <returns><c>true</c>, if RS VP was validated, <c>false</c> otherwise.</returns>
        private bool ValidateRSVP()
        {
            // Convert.ToString of a DateTime is never empty, so only isRsvpDateSelected decides
            // the first check.
            if (!this.isRsvpDateSelected || string.IsNullOrEmpty(Convert.ToString(this.RsvpCloseDate)))
            {
                // Alerts in this method are not awaited, so false is returned while the dialog is
                // still on screen, and CreateEvent then just releases its latch.
                App.Instance.Alert("RSVP Close Date is required to proceed.", "Alert", "OK");
                return false;
            }

            // The checks run in order: close date, presence of a limit, digits only, then at least
            // 1. For example, "abc" and "-3" stop at the digit test, "0" stops at the minimum, and
            // "25" passes.
            if (string.IsNullOrEmpty(this.RsvpLimit))
            {
                App.Instance.Alert("RSVP Limit is required to proceed.", "Alert", "OK");
                return false;
            }

            // The pattern also accepts the empty string, but the null-or-empty check above already
            // rejects that. Digits that exceed Int32 fail int.TryParse and are refused here too, so
            // the next Convert.ToInt32 cannot overflow.
            int rsvpLimit;
            if (!Regex.IsMatch(this.RsvpLimit.Trim(), "^[0-9]*$") || !int.TryParse(this.RsvpLimit.Trim(), out rsvpLimit))
            {
                App.Instance.Alert("Invalid RSVP Limit, only numerics allowed.", "Alert", "OK");
                return false;
            }

            // This rejects "0" and "000", which pass the digit test.
            if (Convert.ToInt32(this.RsvpLimit.Trim()) < 1)
            {
                App.Instance.Alert("RSVP Limit cannot be 0.", "Alert", "OK");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the event data.
        /// </summary>
        /// <returns>The event data.</returns>
        private Event GetEventData()
        {
            // Builds the create payload from the form and the App and SessionManager statics:
            // location parts, interest and group ids, start and end with the local UTC offset, and
            // the RSVP fields. As a side effect it writes City, State and Country back onto the
            // view model.
            List<CreateInterest> listInterests = new List<CreateInterest>();

            // App.EventLocation is split on commas into city, state and country, with missing
            // parts filled from earlier ones. "Paris, France" gives city Paris, state Paris and
            // country France. "Paris" alone fills all three with Paris.
            var result = App.EventLocation.Split(',');
            // Split always returns at least one element, so this branch always runs. An empty
            // App.EventLocation yields one empty part and empties all three fields, and any parts
            // after the third are ignored.
            if (result.Length > 0)
            {
                // These assignments go through the properties, so City, State and Country raise
                // change notifications each time a payload is built.
                this.City = result[0].Trim();
                this.State = result.Length > 2 ? result[1].Trim() : result[0].Trim();
                this.Country = result.Length > 2 ? result[2].Trim() : result.Length > 1 ? result[1].Trim() : result[0].Trim();
            }

            // Interest ids come from SelectedCreateInterests, not from listSelectedInterest, and
            // keep their selection order.
            foreach (SetInterest selectedInterest in this.SelectedCreateInterests)
            {
                listInterests.Add(new CreateInterest
                {
                    activity_id = selectedInterest.activity
                });
            }

            List<Group> listGroups = new List<Group>();
            // Each selected group becomes one attendeegroup_id entry. An empty SelectedGroupList
            // sends an empty list.
            foreach (SelectedGroup selectedGroup in this.SelectedGroupList)
            {
                listGroups.Add(new Group
                {
                    attendeegroup_id = selectedGroup.GroupId
                });
            }

            // The picked date and time are joined and then re-parsed, so a TimeSpan of 14:30:00 on
            // 2024-05-10 becomes "2024-05-10 14:30:00". The parse depends on the current culture
            // reading that form.
            var from1 = DateTime.Parse(this.EventFromDate.ToString("yyyy-MM-dd") + " " + this.EventFromTime);
            var to1 = DateTime.Parse(this.EventToDate.ToString("yyyy-MM-dd") + " " + this.EventToTime);
            // The date's offset prints as a TimeSpan, such as "05:30:00" or "-05:00:00". Prefixing "+"
            // gives "+05:30:00", and for a negative offset "+-05:00:00".
            var from = from1.ToString("yyyy-MM-dd HH:mm:ss") + "+" + TimeZoneInfo.Local.GetUtcOffset(from1);
            var to = to1.ToString("yyyy-MM-dd HH:mm:ss") + "+" + TimeZoneInfo.Local.GetUtcOffset(to1);
            // This turns the doubled sign of a negative offset into a single "-". Positive offsets
            // keep their "+".
            from = from.Replace("+-", "-");
            to = to.Replace("+-", "-");

            // Create an object to pass the data
            Event data = new Event
            {
                image = !string.IsNullOrEmpty(this.uniqueImageName) ? this.uniqueImageName + ".png" : string.Empty,
                name = this.EventName,
                city = this.City,
                state = this.State,
                country = this.Country,
                event_location = this.EventLocation,
                organizer = !string.IsNullOrEmpty(SessionManager.UserName) ? SessionManager.UserName : "Admin",
                event_start_date_time = from.Remove(from.Length - 3),
                event_end_date_time = to.Remove(to.Length - 3),
                description = this.Description.Trim(),
                interests = listInterests,
                groups = listGroups,
                rsvp_limit = this.RsvpLimit,
                rsvp_close_date = this.RsvpCloseDate.ToString("yyyy-MM-dd HH:mm:ss"),
                is_public = this.isPublicEvent
            };

            // The timestamps drop their last three characters, which are the offset's seconds. A
            // 14:30 start in a UTC+05:30 zone becomes "yyyy-MM-dd 14:30:00+05:30", and in
            // UTC-05:00 it becomes "yyyy-MM-dd 14:30:00-05:00". Organizer falls back to "Admin"
            // when SessionManager has no user name.
            return data;
        }

        /// <summary>
        /// Creates the event.
        /// </summary>
        private async void CreateEvent()
        {
            // _tapCount acts as a one-shot latch against double taps. Every path that ends the
            // attempt must reset it to 0, or the create button stays dead.
            if (_tapCount < 1)
            {
                _tapCount = 1;
                // IsLoading is raised before any check, so the exit paths below clear it together
                // with the latch.
                this.IsLoading = true;

                if (CrossConnectivity.Current.IsConnected)
                {
                    // Only the RSVP fields and Description are checked here. The date and interest
                    // checks live in Validate, which NextEvent and SetEventDate run.
                    if (this.ValidateRSVP())
                    {
                        if (string.IsNullOrEmpty(this.Description))
                        {
                            await App.Instance.Alert("Please fill the Event details.", "Message", "OK");
                            _tapCount = 0;
                            this.IsLoading = false;
                            return;
                        }

                        if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                        {
                            if (App.ImageByteStream != null && App.ImageByteStream.Length > 0)
                            {
                                // The bytes are wrapped in a new MemoryStream stored in
                                // App.ImageStream. The success paths below dispose that stream and
                                // then null App.ImageByteStream.
                                App.ImageStream = new MemoryStream(App.ImageByteStream);
                                // The image name is a new GUID's 32 hex digits. It is
                                // generated only when an image is picked; ClearFields empties it,
                                // so a later event without a photo sends no image name.
                                this.uniqueImageName = Guid.NewGuid().ToString("N");
                                // The image is uploaded before the event is sent. If the service
                                // call then fails, the object remains in the bucket.
                                await new AWSServices().UploadAWSFile(App.ImageStream, App.AWSCurrentDetails.response.images_path.events, this.uniqueImageName);
                            }

                            // The same command serves both create and edit. Only the Create page
                            // posts a new event, and every other page updates the event in
                            // TappedEventId.
                            if (App.CurrentActivePageName == ActivePage.Create)
                            {
                                // GetEventData runs only now, after the upload, so the payload
                                // names the file just stored.
                                NSServiceManager.ResponseData<ServiceResponse<EventResponse>> response = await this.userService.CreateEventService(App.ServerUrl + "/api/event/", this.GetEventData());

                                // A 200 clears the form and returns to the main page. A 111 shows
                                // the first non-field error if the service sent one, a 401 signs
                                // out, and anything else shows a generic alert. Every outcome
                                // except the sign-out releases the latch.
                                if (response.Success && response.ResponseObject.StatusCode == 200)
                                {
                                    // ClearFields does not touch SelectedGroupList, so it is
                                    // cleared separately here and again in the update path.
                                    this.ClearFields();

                                    this.SelectedGroupList.Clear();

                                    if (App.ImageStream != null)
                                    {
                                        App.ImageStream.Dispose();
                                    }

                                    App.ImageByteStream = null;

                                    await App.Instance.Alert("Event created successfully.", "Success", "OK");
                                    // Setting MainPage to a new NavigationPage discards the modal
                                    // and navigation stack, so the create screens cannot be
                                    // reached with Back.
                                    Application.Current.MainPage = new NavigationPage(new MainPage());
                                    _tapCount = 0;
                                    this.IsLoading = false;
                                }
                                else if (response.Success && response.ResponseObject.StatusCode == 111)
                                {
                                    if (response.ResponseObject.Message.non_field_errors != null && response.ResponseObject.Message.non_field_errors.Count > 0)
                                    {
                                        await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                                    }

                                    _tapCount = 0;
                                    this.IsLoading = false;
                                }
                                else if (response != null && response.Success && response.ResponseObject.StatusCode == 401)
                                {
                                    this.SignOut();
                                    this.IsLoading = false;
                                }
                                else
                                {
                                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                                    _tapCount = 0;
                                    this.IsLoading = false;
                                }

                                response = null;
                            }
                            else
                            {
                                // The update body is built from the same Event payload. Each field
                                // is copied to Bodydata's names, and the id lists become
                                // UserGroups and UserIntersts entries.
                                Bodydata oneData = new Bodydata();

                                oneData.Interests = new List<UserIntersts>();
                                oneData.Groups = new List<UserGroups>();

                                Event data = this.GetEventData();
                                oneData.Name = data.name;
                                oneData.City = data.city;
                                oneData.Image = data.image;
                                oneData.State = data.state;
                                oneData.Country = data.country;
                                oneData.EventLocation = data.event_location;
                                oneData.Organizer = data.organizer;
                                oneData.EventEndDateTime = data.event_end_date_time;
                                oneData.EventStartDateTime = data.event_start_date_time;
                                // Convert.ToInt32 is only reached after ValidateRSVP has accepted
                                // RsvpLimit as digits with a value of at least 1.
                                oneData.RsvpLimit = Convert.ToInt32(data.rsvp_limit);
                                oneData.RsvpCloseDate = data.rsvp_close_date;
                                oneData.Description = data.description;
                                oneData.IsPublic = data.is_public;

                                if (data.groups.Count > 0)
                                {
                                    foreach (Group p in data.groups)
                                    {
                                        oneData.Groups.Add(new UserGroups
                                        {
                                            AttendeegroupId = p.attendeegroup_id
                                        });
                                    }
                                }

                                if (data.interests.Count > 0)
                                {
                                    foreach (CreateInterest n in data.interests)
                                    {
                                        oneData.Interests.Add(new UserIntersts
                                        {
                                            ActivityId = n.activity_id
                                        });
                                    }
                                }

                                // The update is a PUT for the event in TappedEventId, sent through
                                // MainServices rather than UserService.
                                ResponseWrapper result = await new MainServices().Put<ResponseWrapper>("/api/updateevent/" + this.TappedEventId + "/", oneData);

                                if (result != null && result.Status == 200 && result.Response != null)
                                {
                                    this.ClearFields();

                                    this.SelectedGroupList.Clear();

                                    if (App.ImageStream != null)
                                    {
                                        App.ImageStream.Dispose();
                                    }

                                    App.ImageByteStream = null;

                                    await App.Instance.Alert("Event updated successfully.", "Success", "OK");
                                    // After an update the user lands on the profile tab, not on
                                    // the main page used after creating.
                                    Application.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Profile));
                                    _tapCount = 0;
                                    this.IsLoading = false;
                                }
                                else if (result != null && result.Status == 401)
                                {
                                    this.SignOut();
                                    this.IsLoading = false;
                                }
                                else
                                {
                                    // Other failures, including a null result, end without any
                                    // alert and keep the form filled, so the user can tap again.
                                    _tapCount = 0;
                                    this.IsLoading = false;
                                }

                                result = null;
                            }
                        }
                        else
                        {
                            // Without an access token this returns with _tapCount still 1 and
                            // IsLoading still true.
                            return;
                        }
                    }
                    else
                    {
                        _tapCount = 0;
                        this.IsLoading = false;
                    }
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    _tapCount = 0;
                    this.IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Signout this instance.
        /// </summary>
        public async void SignOut()
        {
            // When offline it alerts, and with no token it does nothing. Otherwise it calls the
            // sign-out service and resets the session to the start page. Any exception only clears
            // IsLoading.
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        this.IsLoading = true;

                        NSServiceManager.ResponseData<ServiceResponse<string>> response = await this.userService.SignOutService(App.ServerUrl + "/api/signout/");

                        // The local session is cleared whatever the sign-out response says. The
                        // response is awaited but never inspected.
                        Settings.AppSettings.AddOrUpdateValue<string>("CustomUserAccessToken", string.Empty);
                        SessionManager.UserId = 0;
                        SessionManager.UserName = string.Empty;
                        SessionManager.UserFreeTime = null;
                        // Replacing MainPage with the start page drops the whole navigation stack
                        // of the signed-in session.
                        Application.Current.MainPage = new NavigationPage(new StartPage());
                        this.IsLoading = false;
                    }
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    this.IsLoading = false;
                    return;
                }
            }
            catch (Exception)
            {
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Sets the free time.
        /// </summary>
        private async void SetFreeTime()
        {
            // Creates or updates the user's free time from the form. On a successful response that
            // carries data, it stores that data in SessionManager.UserFreeTime converted to local
            // time and returns to the main page.
            if (this._tapCount < 1)
            {
                //// When user's taps on this portion of code, 
                //// don't allow the same user to tap again till an action is completed
                this._tapCount = 1;

                if (CrossConnectivity.Current.IsConnected)
                {
                    this.IsLoading = true;

                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        this.IsLoading = true;

                        // App.IsSetFreeTime chooses create or update. After the first successful
                        // create, later saves go to update and need isValueUpdated set.
                        if (!App.IsSetFreeTime)
                        {
                            // The payload carries only the start, the end and the interest ids
                            // from GetFreeTimeEventData.
                            NSServiceManager.ResponseData<ServiceResponse<FreeTimeEventResponse>> serviceResponse = await this.userService.SetFreeTimeEventService(App.ServerUrl + "/api/setfreetime/", this.GetFreeTimeEventData());

                            if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 200)
                            {
                                // The flag flips only on a 200, so a failed first save stays on
                                // the create path next time.
                                App.IsSetFreeTime = true;

                                // When a 200 carries no Data, neither the success alert nor the
                                // navigation happens, and only the latch is released below.
                                if (serviceResponse.ResponseObject.Data != null)
                                {
                                    SessionManager.UserFreeTime = serviceResponse.ResponseObject.Data;

                                    string date = serviceResponse.ResponseObject.Data.start_date;
                                    string startTime = serviceResponse.ResponseObject.Data.start_time;
                                    string endDate = serviceResponse.ResponseObject.Data.end_date;
                                    string endTime = serviceResponse.ResponseObject.Data.end_time;

                                    if (!string.IsNullOrEmpty(date) && !string.IsNullOrEmpty(startTime) && 
                                        !string.IsNullOrEmpty(endDate) && !string.IsNullOrEmpty(endTime))
                                    {
                                        // The service returns free time as separate date and time
                                        // strings. They are parsed, converted with ToLocalTime,
                                        // and written back in local form into the same
                                        // SessionManager object. ToLocalTime treats the parsed
                                        // Unspecified value as UTC.
                                        DateTime freeDate = DateTime.Parse(SessionManager.UserFreeTime.start_date + " " + SessionManager.UserFreeTime.start_time);
                                        // For example, a server start of 09:00:00 for a user in
                                        // UTC+05:30 becomes 14:30:00 local time, and the stored
                                        // date rolls forward when the shift crosses midnight.
                                        DateTime tempStartDate = freeDate.ToLocalTime();

                                        DateTime freeEndDate = DateTime.Parse(SessionManager.UserFreeTime.end_date + " " + SessionManager.UserFreeTime.end_time);
                                        DateTime tempEndDate = freeEndDate.ToLocalTime();

                                        SessionManager.UserFreeTime.start_date = tempStartDate.Date.ToString("yyyy-MM-dd");
                                        SessionManager.UserFreeTime.start_time = tempStartDate.ToString("HH:mm:ss");

                                        SessionManager.UserFreeTime.end_date = tempEndDate.Date.ToString("yyyy-MM-dd");
                                        SessionManager.UserFreeTime.end_time = tempEndDate.ToString("HH:mm:ss");
                                    }

                                    await App.Instance.Alert("Free Time set successfully.", "Success", "OK");
                                    // The main page is rebuilt only after the session copy has
                                    // been converted, so later screens read local times.
                                    Application.Current.MainPage = new NavigationPage(new MainPage());
                                }
                            }
                            else if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 111)
                            {
                                if (serviceResponse.ResponseObject.Message.non_field_errors != null && serviceResponse.ResponseObject.Message.non_field_errors.Count > 0)
                                {
                                    await App.Instance.Alert(serviceResponse.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                                }
                            }
                            else
                            {
                                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                            }

                            serviceResponse = null;
                        }
                        else
                        {
                            // App.IsSetFreeTime is already true in this branch, so isValueUpdated
                            // alone decides between sending the update and showing "Update values
                            // to save."
                            if (App.IsSetFreeTime && this.isValueUpdated)
                            {
                                NSServiceManager.ResponseData<ServiceResponse<FreeTimeEventResponse>> serviceResponse = await this.userService.UpdateFreeTimeEventService(App.ServerUrl + "/api/updatefreetime/", this.GetFreeTimeEventData());

                                if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 200)
                                {
                                    if (serviceResponse.ResponseObject.Data != null)
                                    {
                                        SessionManager.UserFreeTime = serviceResponse.ResponseObject.Data;

                                        string date = serviceResponse.ResponseObject.Data.start_date;
                                        string startTime = serviceResponse.ResponseObject.Data.start_time;
                                        string endDate = serviceResponse.ResponseObject.Data.end_date;
                                        string endTime = serviceResponse.ResponseObject.Data.end_time;

                                        if (!string.IsNullOrEmpty(date) && !string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endDate) && !string.IsNullOrEmpty(endTime))
                                        {
                                            DateTime freeDate = DateTime.Parse(SessionManager.UserFreeTime.start_date + " " + SessionManager.UserFreeTime.start_time);
                                            DateTime tempStartDate = freeDate.ToLocalTime();

                                            DateTime freeEndDate = DateTime.Parse(SessionManager.UserFreeTime.end_date + " " + SessionManager.UserFreeTime.end_time);
                                            DateTime tempEndDate = freeEndDate.ToLocalTime();

                                            SessionManager.UserFreeTime.start_date = tempStartDate.Date.ToString("yyyy-MM-dd");
                                            SessionManager.UserFreeTime.start_time = tempStartDate.ToString("HH:mm:ss");

                                            SessionManager.UserFreeTime.end_date = tempEndDate.Date.ToString("yyyy-MM-dd");
                                            SessionManager.UserFreeTime.end_time = tempEndDate.ToString("HH:mm:ss");

                                            // Only the update path copies the activity list back
                                            // explicitly. The create path relies on the assignment
                                            // of Data above.
                                            SessionManager.UserFreeTime.user_free_time_activity = serviceResponse.ResponseObject.Data.user_free_time_activity;
                                        }

                                        await App.Instance.Alert("Free Time Updated successfully.", "Success", "OK");
                                        Application.Current.MainPage = new NavigationPage(new MainPage());
                                    }
                                }
                                else if (serviceResponse.Success && serviceResponse.ResponseObject.StatusCode == 111)
                                {
                                    if (serviceResponse.ResponseObject.Message.non_field_errors != null && serviceResponse.ResponseObject.Message.non_field_errors.Count > 0)
                                    {
                                        await App.Instance.Alert(serviceResponse.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
                                    }
                                }
                                else
                                {
                                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                                }
                                serviceResponse = null;
                            }
                            else
                            {
                                // The latch and spinner are still released below, so the user can
                                // change a value and save again.
                                await App.Instance.Alert("Update values to save.", "Alert", "OK");
                            }
                        }
                        // Reached by both the create and update branches whatever the outcome,
                        // releasing the latch and the spinner.
                        this._tapCount = 0;
                        this.IsLoading = false;
                    }
                    else
                    {
                        // Without a token, _tapCount stays 1 and IsLoading stays true.
                        return;
                    }
                }
                else
                {
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
                    this._tapCount = 0;
                    this.IsLoading = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the free time event data.
        /// </summary>
        /// <returns>The free time event data.</returns>
        private FreeTimeEvent GetFreeTimeEventData()
        {
            // Builds the free time payload with the same timestamp steps as GetEventData: the date
            // and picked time are joined, re-parsed, suffixed with the local offset, and cut after
            // the offset's minutes. Only start, end and interest ids are sent, with no location,
            // group or RSVP data.
            List<CreateInterest> listInterests = new List<CreateInterest>();

            foreach (SetInterest selectedInterest in this.SelectedCreateInterests)
            {
                listInterests.Add(new CreateInterest
                {
                    activity_id = selectedInterest.activity
                });
            }

            var from1 = DateTime.Parse(this.EventFromDate.ToString("yyyy-MM-dd") + " " + this.EventFromTime);
            var to1 = DateTime.Parse(this.EventToDate.ToString("yyyy-MM-dd") + " " + this.EventToTime);
            var from = from1.ToString("yyyy-MM-dd HH:mm:ss") + "+" + TimeZoneInfo.Local.GetUtcOffset(from1);
            var to = to1.ToString("yyyy-MM-dd HH:mm:ss") + "+" + TimeZoneInfo.Local.GetUtcOffset(to1);
            from = from.Replace("+-", "-");
            to = to.Replace("+-", "-");

            // Create an object to pass the data
            FreeTimeEvent data = new FreeTimeEvent
            {
                start_date_time = from.Remove(from.Length - 3),
                end_date_time = to.Remove(to.Length - 3),
                interests = listInterests
            };

            return data;
        }

        /// <summary>
        /// Saves the free time event.
        /// </summary>
        private void SaveFreeTimeEvent()
        {
            // Validate runs first, so date errors are reported before the interest count. The
            // count comes from listSelectedInterest while the payload uses
            // SelectedCreateInterests, and SetInterests fills both in step.
            if (this.Validate())
            {
                // Free time needs at least five interests, so a Count greater than 4 is the same
                // as "at least 5".
                if (this.listSelectedInterest != null && this.listSelectedInterest.Count > 4)
                {
                    // SetFreeTime is async void and not awaited, so this returns at once, and the
                    // latch inside SetFreeTime guards against repeat taps.
                    this.SetFreeTime();
                }
                else
                {
                    App.Instance.Alert("Select atleast 5 interests to proceed.", "Alert", "OK");
                }
            }
        }

        /// <summary>
        /// Sets the event date.
        /// </summary>
        private void SetEventDate()
        {
            // There is no connectivity check or tap latch here, because this only formats the
            // picked range and closes the date modal.
            if (this.Validate())
            {
                if (this.SelectedCreateInterests != null && this.SelectedCreateInterests.Count > 0)
                {
                    // The "d" short date plus the TimeSpan is parsed back in the current culture,
                    // just to format it as "h:mm tt". 14:30 gives "2:30 PM".
                    string fromTimeNew = this.EventFromDate.ToString("d") + " " + this.EventFromTime;
                    var fromDateTime = Convert.ToDateTime(fromTimeNew);
                    var fromTime = fromDateTime.ToString("h:mm tt").ToUpperInvariant();

                    string toTimeNew = this.EventToDate.ToString("d") + " " + this.EventToTime;
                    var toDateTime = Convert.ToDateTime(toTimeNew);
                    var toTime = toDateTime.ToString("h:mm tt").ToUpperInvariant();

                    // The result looks like "FRI, MAY  10, 2:30 PM - FRI, MAY  10, 4:30 PM". The
                    // double space inside the format comes through as written.
                    this.EventDateTimeInfo = this.EventFromDate.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + fromTime + " - " + this.EventToDate.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + toTime;
                    // MaxRSVPDate is set to the event start each time the dates are confirmed
                    // here. NextEvent does not set it.
                    this.MaxRSVPDate = this.EventFromDate;

                    // The pop is not awaited, so the modal closes in the background.
                    this.Navigation.PopModalAsync();
                }
                else
                {
                    App.Instance.Alert("Select interests to proceed.", "Alert", "OK");
                }
            }
        }

        /// <summary>
        /// Nexts the event.
        /// </summary>
        private async void NextEvent()
        {
            // Runs the same validation and formatting as SetEventDate, but checks connectivity,
            // latches _tapCount, and pushes the location search modal instead of closing one.
            if (_tapCount < 1)
            {
                try
                {
                    _tapCount = 1;

                    // When offline, the latch is released and no alert is shown.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        if (this.Validate())
                        {
                            if (this.SelectedCreateInterests != null && this.SelectedCreateInterests.Count > 0)
                            {
                                string fromTimeNew = this.EventFromDate.ToString("d") + " " + this.EventFromTime;
                                var fromDateTime = Convert.ToDateTime(fromTimeNew);
                                var fromTime = fromDateTime.ToString("h:mm tt").ToUpperInvariant();

                                string toTimeNew = this.EventToDate.ToString("d") + " " + this.EventToTime;
                                var toDateTime = Convert.ToDateTime(toTimeNew);
                                var toTime = toDateTime.ToString("h:mm tt").ToUpperInvariant();

                                this.EventDateTimeInfo = this.EventFromDate.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + fromTime + " - " + this.EventToDate.ToString("ddd, MMM  dd").ToUpperInvariant() + ", " + toTime;

                                // The latch is released only after the modal push finishes, so
                                // taps during the transition are ignored.
                                await this.Navigation.PushModalAsync(new SearchLocationPage("Event", false));
                                this._tapCount = 0;
                            }
                            else
                            {
                                await App.Instance.Alert("Select interests to proceed.", "Alert", "OK");
                                this._tapCount = 0;
                            }
                        }
                        else
                        {
                            this._tapCount = 0;
                        }
                    }
                    else
                    {
                        this._tapCount = 0;
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as a FormatException when the current culture cannot
                    // re-parse the joined date and time, only releases the latch.
                    this._tapCount = 0;
                }
            }
        }

        /// <summary>
        /// Validate this instance.
        /// </summary>
        /// <returns>The validate.</returns>
        private bool Validate()
        {
            // The checks run in a fixed order and stop at the first failure: all pickers used, no
            // past dates, start not after end, no past time today, then end after start on a
            // single day. Alerts are not awaited.
            if (!this.isStartDateSelected || !this.isEndDateSelected || !this.isStartTimeSelected || !this.isEndTimeSelected)
            {
                App.Instance.Alert("All fields are required", "Alert", "OK");
                return false;
            }

            // Dates are compared at day granularity against today. Times are checked separately
            // below only when a date equals today.
            if (this.EventFromDate < DateTime.Now.Date || this.EventToDate < DateTime.Now.Date)
            {
                App.Instance.Alert("Past date cannnot be selected", "Alert", "OK");
                return false;
            }
            
            // These comparisons include the time part. After ClearFields, EventToDate carries the
            // current clock time, so the equality tests below never match it against a midnight
            // date.
            if (this.EventFromDate > this.EventToDate)
            {
                App.Instance.Alert("End Date should be after start date or on same date", "Alert", "OK");
                return false;
            }

            // For example, at 15:00 with the start date today, a start of 14:30 is rejected and
            // 15:30 passes. A start on a later date is not compared with the clock.
            if (this.EventFromDate == DateTime.Now.Date)
            {
                if(this.EventFromTime < DateTime.Now.TimeOfDay)
                {
                    App.Instance.Alert("Past time cannnot be selected", "Alert", "OK");
                    return false;
                }
            }

            if (this.EventToDate == DateTime.Now.Date)
            {
                if (this.EventToTime < DateTime.Now.TimeOfDay)
                {
                    App.Instance.Alert("Past time cannnot be selected", "Message", "OK");
                    return false;
                }
            }

            // An event on a single day must end strictly after it starts. Equal times are
            // rejected.
            if (this.EventFromDate == this.EventToDate && this.EventFromTime >= this.EventToTime)
            {
                App.Instance.Alert("End time should be after start time for same date event", "Alert", "OK");
                return false;
            }
            
            // For example, 23:00 on one day to 01:00 on the next passes, because the
            // end-after-start time check applies only when both dates are equal.
            return true;
        }

        /// <summary>
        /// Sets the interest label.
        /// </summary>
        public void SetInterestLabel()
        {
            // Joins the titles of listSelectedInterest into the label, so Hiking and Chess give
            // "Hiking, Chess" in the visible color. An empty or null list restores the
            // placeholder.
            if (this.listSelectedInterest != null && this.listSelectedInterest.Count > 0)
            {
                var result = string.Empty;
                var resultList = new StringBuilder();
                foreach (InterestActivity selectedInterest in this.listSelectedInterest)
                {
                    resultList.Append(selectedInterest.title + ", ");
                }
                result = resultList.ToString().Trim();
                // Trimming removes the final space and Remove drops the trailing comma. "A, B, "
                // becomes "A, B".
                this.LabelInterests = result.Remove(result.Length - 1);
                this.LabelSmallInterestTextColor = Color.FromHex("#5e6580");
            }
            else
            {
                this.LabelSmallInterestTextColor = Color.Transparent;
                this.LabelInterests = "Interests";
            }
        }

        /// <summary>
        /// Sets the user interests.
        /// </summary>
        public void SetInterests()
        {
            // When free time exists but has no activities, neither branch runs, so the label and
            // both lists keep their old contents.
            if (SessionManager.UserFreeTime != null)
            {
                if (SessionManager.UserFreeTime.user_free_time_activity != null && SessionManager.UserFreeTime.user_free_time_activity.Count > 0)
                {
                    var result = string.Empty;
                    // Both selection lists are rebuilt in step from the saved free time, so
                    // listSelectedInterest and SelectedCreateInterests keep the same order and
                    // length.
                    this.listSelectedInterest.Clear();
                    this.SelectedCreateInterests.Clear();
                    var resultList = new StringBuilder();
                    foreach (UserFreeTimeActivity freeTimeActivity in SessionManager.UserFreeTime.user_free_time_activity)
                    {
                        resultList.Append(freeTimeActivity.activity.title + ", ");
                        this.listSelectedInterest.Add(freeTimeActivity.activity);
                        this.SelectedCreateInterests.Add(new SetInterest
                        {
                            activity = freeTimeActivity.activity.id
                        });
                    }

                    result = resultList.ToString().Trim();
                    // Uses the same trailing-comma trim as SetInterestLabel, so two activities
                    // titled A and B give "A, B".
                    this.LabelInterests = result.Remove(result.Length - 1);
                    this.LabelSmallInterestTextColor = Color.FromHex("#5e6580");
                }
            }
            else
            {
                this.LabelSmallInterestTextColor = Color.Transparent;
                this.LabelInterests = "Interests";
            }
        }

        /// <summary>
        /// Gets the list of all groups.
        /// </summary>
        public async Task<bool> GetAllGroups(int pageNo)
        {
            // Returns true only when a non-empty page arrives, and then replaces GroupList with
            // that page. An empty page, a null response, no token, being offline or an exception
            // all return false and leave GroupList as it was.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    try
                    {
                        this.IsLoading = true;
                        // The page number goes straight into the query string, so the caller
                        // chooses which page to fetch.
                        NSServiceManager.ResponseData<ServiceResponse<List<GroupsResponse>>> response = await this.userService.GetAllGroups(App.ServerUrl + "/api/allgroups/?page=" + pageNo);

                        if (response != null)
                        {
                            if (response.ResponseObject != null && response.ResponseObject.Data.Count > 0)
                            {
                                this.GroupList = response.ResponseObject.Data;
                                this.IsLoading = false;

                                return true;
                            }
                            else
                            {
                                this.IsLoading = false;
                                return false;
                            }
                        }

                        this.IsLoading = false;

                        return false;
                    }
                    catch (Exception)
                    {
                        this.IsLoading = false;

                        return false;
                    }
                }
                else
                {
                    this.IsLoading = false;
                    return false;
                }
            }
            else
            {
                this.IsLoading = false;
                return false;
            }
        }

        /// <summary>
        /// Clears the fields.
        /// </summary>
        public void ClearFields()
        {   
            // Resets the create form to its defaults: start today, end tomorrow, times one and two
            // hours from now, and no interests, name, limit, description or image.
            this.EventFromDate = DateTime.Now.Date;
            // After clearing, the end date is tomorrow at the current clock time rather than at
            // midnight. The four "selected" flags are set true so the defaults count as chosen.
            this.EventToDate = DateTime.Now.AddDays(1);
            // TimeOfDay wraps past midnight. At 23:30 the start becomes 00:30 and the end 01:30,
            // while EventFromDate stays today.
            this.EventFromTime = DateTime.Now.AddHours(1).TimeOfDay;
            this.EventToTime = DateTime.Now.AddHours(2).TimeOfDay;

            this.listSelectedInterest.Clear();
            this.SelectedCreateInterests.Clear();

            this.isStartDateSelected = true;
            this.isEndDateSelected = true;
            this.isStartTimeSelected = true;
            this.isEndTimeSelected = true;
            this.isValueUpdated = false;
            
            this.EventName = string.Empty;
            this.RsvpLimit = string.Empty;
            this.isRsvpDateSelected = false;
            this.Description = string.Empty;
            this.eventImage = string.Empty;
            this.uniqueImageName = string.Empty;
            this.LabelSmallInterestTextColor = Color.Transparent;
            this.LabelInterests = "Interests";
            // UserIntrestsList is emptied too. SelectedGroupList is not touched here, which is why
            // CreateEvent clears it itself.
            this.UserIntrestsList.Clear();
        }

        /// <summary>
        /// Likes the unlike.
        /// </summary>
        public async void LikeEvent()
        {
            // When offline, the method returns with no alert and no change.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    this.IsLoading = true;

                    // The post carries only TappedEventId, and the returned likes_count is
                    // compared with the local count below.
                    LikeEventModel oneData = new LikeEventModel();
                    oneData.event_id = this.TappedEventId;

                    ResultWrapperSingle<LikeEventResponse> response = await new MainServices().Post<ResultWrapperSingle<LikeEventResponse>>("/api/likeevent/", oneData);

                    // The service response decides the like direction. A returned likes_count
                    // above the local count means now liked, otherwise unliked. The local count is
                    // moved by one rather than copied.
                    if (response.status == 200)
                    {
                        // For example, with numberLikes at 3, a returned likes_count of 4 gives 4
                        // and the liked icon, while a returned 3 or less gives 2 and the unliked
                        // icon.
                        if (response.response.likes_count > this.numberLikes)
                        {
                            this.numberLikes += 1;
                            this.IsLikedIconVisible = true;
                            this.IsLikeIconVisible = false;
                        }
                        else
                        {
                            this.numberLikes -= 1;
                            this.IsLikedIconVisible = false;
                            this.IsLikeIconVisible = true;

                            // Once the count falls to zero or below, the label is made transparent
                            // and the method returns early.
                            if (this.numberLikes <= 0)
                            {
                                this.EventLikes = this.numberLikes.ToString() + " likes";
                                this.LabelLikeColor = Color.Transparent;
                                this.IsLoading = false;
                                return;
                            }
                        }
                        // Singular "like" is used only for exactly one.
                        this.EventLikes = (this.numberLikes > 0 && this.numberLikes < 2) ? this.numberLikes.ToString() + " like" : this.numberLikes.ToString() + " likes";
                        this.LabelLikeColor = Color.FromHex("#fff");
                        this.IsLoading = false;
                    }
                    else
                    {
                        // A non-200 status leaves the count and both icons unchanged.
                        this.IsLoading = false;
                        await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    }
                }
                catch (Exception)
                {
                    this.IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Gets the list of all comments.
        /// </summary>
        /// <param name="pageNo">Page no.</param>
        public async Task<bool> GetAllComments(int pageNo)
        {
            // CommentList is reset before anything else, so every false return leaves an empty
            // list bound rather than the previous page.
            this.CommentList = new List<CommentResponse>();

            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    ResultWrapper<CommentResponse> responseComment = await new MainServices().Get<ResultWrapper<CommentResponse>>("/api/geteventcomments/" + this.TappedEventId + "/?page=" + pageNo);

                    // A null response (a reply with a failure HTTP status) returns false.
                    if (responseComment != null && responseComment.status == 200)
                    {
                        if (responseComment != null && responseComment.response != null && responseComment.response.Count > 0)
                        {
                            // The fetched page replaces CommentList; pages are not appended here.
                            this.CommentList = responseComment.response;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the list of all users going on event.
        /// </summary>
        /// <param name="pageNo">Page no.</param>
        public async Task<bool> GetAllUsersGoingOnEvent(int pageNo)
        {
            // Unlike GetAllComments, this leaves UserList as it was on every false return. It
            // replaces the list with the page only when the page has at least one attendee.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    ResponseArrayWrapper response = await new MainServices().Get<ResponseArrayWrapper>("/api/attedees/" + this.TappedEventId + "/?page=" + pageNo);

                    if (response != null && response.Status == 200)
                    {
                        if (response != null && response.Response != null && response.Response.Count > 0)
                        {
                            this.UserList = new List<ResponseArray>();
                            this.UserList = response.Response;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Edits the comment.
        /// </summary>
        /// <param name="commentId">Comment identifier.</param>
        /// <param name="commentText">Comment text.</param>
        public async Task<bool> EditComment(int commentId, string commentText)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    // Only CommentText is set on the body; the comment id travels in the URL.
                    Bodydata oneData = new Bodydata();
                    oneData.CommentText = commentText;

                    ResultWrapperSingle<CommentResponse> response = await new MainServices().Put<ResultWrapperSingle<CommentResponse>>("/api/comment/" + commentId + "/", oneData);

                    if (response != null && response.status == 200 && response.response != null)
                    {
                        // Only the first entry of EventDetailList is searched, so EventDetail must
                        // already be loaded. A comment that is not found is left unchanged
                        // locally, yet true is still returned.
                        CommentResponse data = this.EventDetailList[0].comments.Where(x => x.id == commentId).FirstOrDefault();

                        if (data != null)
                        {
                            data.comment_text = commentText;
                        }

                        return true;
                    }
                    else if (response != null && response.status == 401)
                    {
                        // A 401 starts SignOut without awaiting it and reports false.
                        this.SignOut();
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the comment.
        /// </summary>
        /// <param name="commentId">Comment identifier.</param>
        public async Task<bool> DeleteComment(int commentId)
        {
            // This method checks only the token, not connectivity. It sends an empty
            // LikeEventResponse as the PUT body and does not remove the comment from
            // EventDetailList.
            if (!string.IsNullOrEmpty(SessionManager.AccessToken))
            {
                LikeEventResponse oneData = new LikeEventResponse();

                ResponseWrapper  response = await new MainServices().Put<ResponseWrapper>("/api/commentdelete/" + commentId + "/", oneData);

                if (response != null && response.Status == 200 && response.Response != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the event comment.
        /// </summary>
        /// <param name="commentText">Comment text.</param>
        public async Task<bool> SetEventComment(string commentText)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    Bodydata oneData = new Bodydata();
                    oneData.EventId = this.TappedEventId;
                    oneData.CommentText = commentText;

                    // The body carries TappedEventId and the text, and the service's copy of the
                    // new comment comes back in response.
                    ResultWrapperSingle<PostCommentResponse> response = await new MainServices().Post<ResultWrapperSingle<PostCommentResponse>>("/api/seteventcomment/", oneData);

                    if (response != null && response.status == 200 && response.response != null)
                    {
                        // commentResponse is replaced by an empty object on every 200 with a body,
                        // so when the returned comment_text is empty the previous comment is not
                        // kept.
                        this.commentResponse = new PostCommentResponse();

                        if (!string.IsNullOrEmpty(response.response.comment_text))
                        {
                            this.commentResponse = response.response;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (response != null && response.status == 401)
                    {
                        this.SignOut();
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the event detail.
        /// </summary>
        public async Task<bool> GetEventDetail()
        {
            // Fills EventDetailList only with a non-empty list. A 401 starts sign-out, and other
            // failures leave the list unchanged.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    ResultWrapper<EventDetailResponse> response = await new MainServices().Get<ResultWrapper<EventDetailResponse>>("/api/detailsevent/" + this.TappedEventId + "/");

                    if (response != null && response.status == 200 && response.response != null && response.response.Count > 0)
                    {
                        this.EventDetailList = new List<EventDetailResponse>();
                        this.EventDetailList = response.response;
                        return true;
                    }
                    else if (response != null && response.status == 401)
                    {
                        this.SignOut();
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the cancelled event detail.
        /// </summary>
        public async Task<bool> GetCancelledEventDetail()
        {
            // Follows the same flow as GetEventDetail against the cancelled-event endpoint and
            // writes the same EventDetailList.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                {
                    ResultWrapper<EventDetailResponse> response = await new MainServices().Get<ResultWrapper<EventDetailResponse>>("/api/canceleventdetails/" + this.TappedEventId + "/");

                    if (response != null && response.status == 200 && response.response != null && response.response.Count > 0)
                    {
                        this.EventDetailList = new List<EventDetailResponse>();
                        this.EventDetailList = response.response;
                        return true;
                    }
                    else if (response != null && response.status == 401)
                    {
                        this.SignOut();
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Events the attending confirmation.
        /// </summary>
        public async Task EventAttendingConfirmation()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    if (!string.IsNullOrEmpty(SessionManager.AccessToken))
                    {
                        Bodydata data = new Bodydata();
                        // A null GoingButtonText throws here, and the catch shows the generic
                        // alert.
                        if (this.GoingButtonText.Equals("I'm Going"))
                        {
                            data.Status = 2;
                            bool isValidate = await App.Instance.ConfirmAlert("Are you sure you are going on this event?", "Alert", "OK", "Cancel");
                            // _tapCount is reset before the request, so a second tap during the
                            // call is not blocked.
                            this._tapCount = 0;
                            if (isValidate)
                            {
                                this.IsLoading = true;
                                ResponseWrapper response = await new MainServices().Put<ResponseWrapper>("/api/attendeventconfirmation/" + this.TappedEventId + "/", data);

                                if (response != null && response.Status == 200 && response.Response != null)
                                {
                                    // The service's three flags go to SetEventGoingButton, which
                                    // can itself call Submit_Calender_Event when the user is now
                                    // going.
                                    await this.SetEventGoingButton(response.Response.RsvpCheck, response.Response.IsGoing, response.Response.IsGoingNotgoing);

                                    if (!response.Response.IsGoing)
                                    {
                                        // Remove_Calendar_Event is async void, so removal
                                        // continues without being awaited and its errors stay
                                        // inside it.
                                        this.Remove_Calendar_Event();
                                    }
                                    else
                                    {
                                        // Clearing the flag lets Submit_Calender_Event ask about
                                        // the phone calendar again for this event.
                                        this.IsCalendarPermissionAsked = false;
                                    }
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                else if (response != null && response.Status == 111)
                                {
                                    // Status 111 and every failure other than 401 show the same
                                    // capacity message. Only 401 differs, by signing out.
                                    await App.Instance.Alert("Event capacity is full.", "Alert", "OK");
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                else if (response != null && response.Status == 401)
                                {
                                    this.SignOut();
                                    this.IsLoading = false;
                                }
                                else
                                {
                                    await App.Instance.Alert("Event capacity is full.", "Alert", "OK");
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                response = null;
                            }
                        }
                        else
                        {
                            data.Status = 3;
                            bool isValidate = await App.Instance.ConfirmAlert("Are you sure you won't be attending the event?", "Alert", "OK", "Cancel");
                            this._tapCount = 0;
                            if (isValidate)
                            {
                                this.IsLoading = true;

                                ResponseWrapper response = await new MainServices().Put<ResponseWrapper>("/api/attendeventconfirmation/" + this.TappedEventId + "/", data);

                                if (response != null && response.Status == 200 && response.Response != null)
                                {
                                    await this.SetEventGoingButton (response.Response.RsvpCheck, response.Response.IsGoing, response.Response.IsGoingNotgoing);

                                    if (!response.Response.IsGoing)
                                    {
                                        this.Remove_Calendar_Event();
                                    }
                                    else
                                    {
                                        this.IsCalendarPermissionAsked = false;
                                    }
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                else if (response != null && response.Status == 111)
                                {
                                    await App.Instance.Alert("Event capacity is full.", "Alert", "OK");
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                else if (response != null && response.Status == 401)
                                {
                                    this.SignOut();
                                    this.IsLoading = false;
                                }
                                else
                                {
                                    await App.Instance.Alert("Event capacity is full.", "Alert", "OK");
                                    this.IsLoading = false;
                                    this._tapCount = 0;
                                }
                                response = null;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception from the confirmation, the request or the button update ends
                    // here with the generic alert, releasing the latch.
                    await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
                    this.IsLoading = false;
                    this._tapCount = 0;
                }
            }
        }

        /// <summary>
        /// Sets the event going button.
        /// </summary>
        public async Task SetEventGoingButton(bool? rsvpCheck, bool? isGoing, bool? isGoingNotgoing)
        {
            // Declared async Task but has no await, so it runs to completion before the caller
            // continues, apart from the Submit_Calender_Event it may start.
            this.RsvpLimitReached = string.Empty;

            // All three flags are dereferenced with .Value, so a null in any one of them throws
            // InvalidOperationException.
            if (!isGoingNotgoing.Value)
            {
                // For example, isGoingNotgoing false, isGoing false, rsvpCheck true, and 20 going
                // against a limit of 20 hides the button and sets "Yes". With 15 going it sets
                // "No".
                this.IsGoingButtonVisible = true;

                if (isGoing.Value)
                {
                    this.GoingButtonText = "I'm Not Going";
                    // Confirming attendance also syncs the phone calendar entry. That call uses
                    // the same _tapCount latch and is skipped while it is held.
                    this.Submit_Calender_Event();
                }
                else
                {
                    if (!rsvpCheck.Value)
                    {
                        this.GoingButtonText = "I'm Going";
                    }
                    else
                    {
                        this.IsGoingButtonVisible = false;
                        // When RSVP is closed, the button is hidden, and RsvpLimitReached records
                        // whether the going count reached the limit.
                        if (this.membersCountGoingEvent >= this.rsvpLimitNumber)
                        {
                            this.RsvpLimitReached = "Yes";
                        }
                        else
                        {
                            this.RsvpLimitReached = "No";
                        }
                    }
                }
            }
            else
            {
                // When isGoingNotgoing is true, the button is hidden and RsvpLimitReached stays
                // empty.
                this.IsGoingButtonVisible = false;
            }
        }

        /// <summary>
        /// Remove_s the calender_ event.
        /// </summary>
        private async void Remove_Calendar_Event()
        {
            // Looks up entries in _calendar between eventStartDate and eventEndDate and deletes
            // the first whose name equals the trimmed eventName. It ignores _tapCount, and since
            // every exception is swallowed, a failed removal is silent.
            try
            {
                var events = await Plugin.Calendars.CrossCalendars.Current.GetEventsAsync(this._calendar, this.eventStartDate, this.eventEndDate);

                // Calendar events are matched by exact name against the trimmed eventName within
                // the event's start and end window. The first match is removed.
                if (events != null && events.FirstOrDefault(x => x.Name.Equals(this.eventName.Trim())) != null)
                {
                    // The search is repeated to fetch the same first match, and _event then holds
                    // the deleted entry.
                    this._event = events.FirstOrDefault(x => x.Name.Equals(this.eventName.Trim()));
                    await Plugin.Calendars.CrossCalendars.Current.DeleteEventAsync(this._calendar, this._event);
                }
            }
            catch (Exception)
            { 
                //// Do nothing
            }
        }

        /// <summary>
        /// Submit_s the calender_ event.
        /// </summary>
        public async void Submit_Calender_Event()
        {
            // This shares _tapCount with the other commands. If another action holds it, the
            // calendar sync silently does nothing.
            if (this._tapCount < 1)
            {
                this._tapCount = 1;
                try
                {
                    // An existing entry with the same name inside the event window is overwritten
                    // with the current name, times, location and description, without prompting.
                    var events = await Plugin.Calendars.CrossCalendars.Current.GetEventsAsync(this._calendar, this.eventStartDate, this.eventEndDate);

                    if (events != null && events.FirstOrDefault(x => x.Name.Equals(this.eventName.Trim())) != null)
                    {
                        this._event = events.FirstOrDefault(x => x.Name.Equals(this.eventName.Trim()));

                        this._event.Name = this.eventName;
                        this._event.Start = this.eventStartDate;
                        this._event.End = this.eventEndDate;
                        this._event.Location = this.eventLocationData;
                        // Android gets a web link in the description and other platforms an app
                        // link. The text is appended without a separator after the trimmed
                        // description.
                        this._event.Description = Device.OS == TargetPlatform.Android ? this.eventDescription.Trim() + "Detail : http://www.app.example/Event/" + this.eventId : this.eventDescription.Trim() +"Detail : veibapp://Event/" + this.eventId;

                        await Plugin.Calendars.CrossCalendars.Current.AddOrUpdateEventAsync(this._calendar, this._event);
                        this._tapCount = 0;
                    }
                    else
                    {
                        // A new entry is prepared before the prompt. When the prompt is skipped or
                        // declined, it is simply dropped.
                        this._event = new Plugin.Calendars.Abstractions.CalendarEvent();

                        // The prompt is shown once until IsCalendarPermissionAsked is cleared, so
                        // declining suppresses later offers.
                        if (!this.IsCalendarPermissionAsked)
                        {
                            this.IsCalendarPermissionAsked = true;
                            // The flag is set before the dialog opens, so declining still counts
                            // as asked.
                            bool isConfirm = await App.Instance.ConfirmAlert("Do you want to add this event to your calendar?", "Alert", "OK", "Cancel");
                            if (isConfirm)
                            {
                                this._event.Name = this.eventName;
                                this._event.Start = this.eventStartDate;
                                this._event.End = this.eventEndDate;
                                this._event.Location = this.eventLocationData;
                                this._event.Description = Device.OS == TargetPlatform.Android ? this.eventDescription.Trim() + "Detail : http://www.app.example/Event/" + this.eventId : this.eventDescription.Trim() + "Detail : veibapp://Event/" + this.eventId;

                                await Plugin.Calendars.CrossCalendars.Current.AddOrUpdateEventAsync(this._calendar, this._event);
                                this._tapCount = 0;
                            }
                            else
                            {
                                this._tapCount = 0;
                            }
                        }
                        else
                        {
                            this._tapCount = 0;
                        }
                    }
                }
                catch (Exception)
                {
                    this._tapCount = 0;
                }
            }
        }

        /// <summary>
        /// Gets the calendar.
        /// </summary>
        public async Task GetCalendar()
        {
            // Finds the calendar by its fixed name, or creates and saves one with that name, and
            // stores it in _calendar. Exceptions are swallowed, leaving _calendar as it was.
            try
            {
                var calendars = await Plugin.Calendars.CrossCalendars.Current.GetCalendarsAsync();
                if (calendars != null)
                {
                    // The calendar is found by the exact name "Veib", and created if none matches
                    // or if the list is null.
                    if (calendars.FirstOrDefault(x => x.Name.Equals("Veib")) != null)
                    {
                        this._calendar = calendars.FirstOrDefault(x => x.Name.Equals("Veib"));
                    }
                    else
                    {
                        this._calendar = new Plugin.Calendars.Abstractions.Calendar
                        {
                            Name = "Veib"
                        };
                        // The new calendar is saved through the plugin before any sync method uses
                        // _calendar.
                        await Plugin.Calendars.CrossCalendars.Current.AddOrUpdateCalendarAsync(this._calendar);
                    }
                }
                else
                {
                    this._calendar = new Plugin.Calendars.Abstractions.Calendar
                    {
                        Name = "Veib"
                    };
                    await Plugin.Calendars.CrossCalendars.Current.AddOrUpdateCalendarAsync(this._calendar);
                }
            }
            catch (Exception)
            {
                //// Do nothing.
            }
        }

        /// <summary>
        /// Gets the notifications list.
        /// </summary>
        public async void GetNotificationList()
        {
            // Loads the page in pageNotifications and appends its rows to the shown list. TapCount
            // and IsLoading are reset on every exit, including offline and exception exits.
            try
            {
                this.IsLoading = true;

                if (!CrossConnectivity.Current.IsConnected)
                {
                    this.TapCount = 0;
                    this.IsLoading = false;
                    await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");

                    return;
                }

                // GetNotifications appends the page into NotificationsList. SetNotificationList
                // then copies it into tempNotificationList and clears it, so NotificationsList
                // holds one page at a time.
                bool isList = await this.GetNotifications();
                this.SetNotificationList(isList, this.NotificationsList);
                this.TapCount = 0;
                this.IsLoading = false;
            }
            catch (Exception ex)
            {
                this.IsLoading = false;
                this.TapCount = 0;
                await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
            }
        }

        /// <summary>
        /// Gets the notifications.
        /// </summary>
        /// <returns>The notifications.</returns>
        private async Task<bool> GetNotifications()
        {
            // Without a token it reports false, which SetNotificationList treats like an empty
            // page.
            if (!string.IsNullOrEmpty(SessionManager.AccessToken))
            {
                NSServiceManager.ResponseData<ServiceResponse<List<NotificationResponseObject>>> serviceResponse = await this.userService.GetNotificationList(App.ServerUrl + "/api/notifications/?page=" + this.pageNotifications);

                // Returns true only for a non-empty page. Success false, a null body or an empty
                // Data list all return false.
                if (serviceResponse.Success && serviceResponse.ResponseObject != null && serviceResponse.ResponseObject.Data != null && serviceResponse.ResponseObject.Data.Count > 0)
                {
                    foreach (NotificationResponseObject data in serviceResponse.ResponseObject.Data)
                    {
                        this.NotificationsList.Add(data);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private void SetNotificationList(bool isList, ObservableCollection<NotificationResponseObject> list)
        {
            // Both list branches do the same work. The page number advances only when a page
            // arrives, so a failed load retries the same page.
            if (isList && this.pageNotifications < 2)
            {
                this.IsNotificationVisible = true;
                this.IsNotificationEmptyVisible = false;

                foreach (NotificationResponseObject n in list)
                {
                    // sent_date is parsed with the current culture and shown as a date only, in
                    // "MMM dd, yyyy" form, so any time of day in the value is dropped.
                    this.tempNotificationList.Add(new NotificationDetail
                    {
                        NotificationMessage = n.message,
                        NotificationDate = Convert.ToDateTime(n.sent_date).Date.ToString("MMM dd, yyyy"),
                        NotificationTitle = n.title,
                        EventId = n.event_id,
                        GroupId = n.attendeegroup_id
                    });
                }

                // The same tempNotificationList instance is reassigned each page. The setter still
                // raises the change, so bound lists refresh.
                this.NotificationsListItems = this.tempNotificationList;
                this.NotificationsList.Clear();
                // For example, a first page of 10 rows shows 10 and makes the next request page 2.
                // A second page of 5 rows then shows 15 and moves on to page 3.
                this.pageNotifications = this.pageNotifications + 1;
                this.IsLoading = false;
            }
            else if (isList)
            {
                this.IsNotificationVisible = true;
                this.IsNotificationEmptyVisible = false;

                foreach (NotificationResponseObject n in list)
                {
                    this.tempNotificationList.Add(new NotificationDetail
                    {
                        NotificationMessage = n.message,
                        NotificationDate = Convert.ToDateTime(n.sent_date).Date.ToString("MMM dd, yyyy"),
                        NotificationTitle = n.title,
                        EventId = n.event_id,
                        GroupId = n.attendeegroup_id
                    });
                }

                this.NotificationsListItems = this.tempNotificationList;
                this.NotificationsList.Clear();
                this.pageNotifications = this.pageNotifications + 1;
                this.IsLoading = false;
            }
            else
            {
                // An empty first page shows the empty state. An empty later page keeps the rows
                // already loaded.
                if (this.pageNotifications < 2)
                {
                    this.IsNotificationVisible = false;
                    this.IsNotificationEmptyVisible = true;
                }
                else
                {
                    // Reassigning the accumulated list keeps the earlier rows visible after an
                    // empty later page.
                    this.NotificationsListItems = this.tempNotificationList;
                }
            }
        }
        #endregion
    }
}
