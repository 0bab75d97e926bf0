/*
 * Backs the profile screens of the app. It loads the user's events and groups page by page,
 * deletes or cancels them, removes members, creates or updates groups and tribes, sends contact-us
 * messages and signs the user out. The constructor builds one client per API area and binds each
 * ICommand to a method here, so taps reach the network through these async handlers. Event pages
 * accumulate in templist and pageNo, which SetEventList advances. Selections gathered in
 * SelectedUsersList and SelectedIntrestsList are copied into requests and then wiped by
 * ClearFields. Results meant for the next screen are handed over through static PageHelper values
 * before MainPage is replaced.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Amazon.S3.Model;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using IO.Swagger.Api;
using IO.Swagger.Client;
using IO.Swagger.Model;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using System.Collections.ObjectModel;
using Plugin.Settings;
using Plugin.DeviceInfo;
namespace ValleRo
{
    public partial class ProfileViewModel : BaseViewModel
    {
        #region Private
        private string firstButtonText, secondButtonText, thirdButtonText;
        private bool isEventListVisible;
        private string groupInterestsLabel;
        private string deleteDialogText;
        private bool isInterestsVisible;
        private string webHeaderText;
        /// <summary>
        /// One client per API area, created once in the constructor and reused by every call in
        /// this class.
        /// </summary>
        private readonly ProfileApi profileApi;
        private readonly EventsApi eventsApi;
        private readonly GroupsApi groupsApi;
       
        private readonly UserApi userApi;
        private readonly TribesApi tribesApi;
        private bool isStackMessageVisible;
        private ObservableCollection<ResponseArray> myEventsList;
        private ObservableCollection<EventListing> eventList;
        private ObservableCollection<Groups> groupsListElements;
        private ObservableCollection<UserInfo> listSuggestedUsers;
        private bool isCrossIconVisible;
        private ObservableCollection<ResponseArray> groupsList;
        /// <summary>
        /// Emptied by ClearFields together with the selection and search lists.
        /// </summary>
        public ObservableCollection<UserInfo> UserInfoList;
        public ObservableCollection<UserInfo> TribeUsersList;
        public ObservableCollection<UserInfo> SuggestedUserList;
        public ObservableCollection<UserInfo> GroupUserList;
        public ObservableCollection<UserInfo> TribeUserList;
        /// <summary>
        /// Users picked for the group or tribe being built. GetSearchedUsers filters them out of
        /// search results, and the create and update requests send a ToList copy of them.
        /// </summary>
        public ObservableCollection<UserInfo> SelectedUsersList;
        /// <summary>
        /// Same storage as the ListUsersOnDetail property. Assigning this field directly raises no
        /// PropertyChanged, so bound views refresh only on assignments made through the property.
        /// </summary>
        public ObservableCollection<UserInfo> listUsersOnDetail;
        /// <summary>
        /// Interests picked for the group or tribe being built. A copy goes into the create and
        /// update requests, and ClearFields empties the list afterwards.
        /// </summary>
        public List<InterestActivity> SelectedIntrestsList;
        public List<InterestActivity> GroupInterestList ;
        public string groupType;
		/// <summary>
		/// isUpdateGroup chooses between UpdateGroupWithHttpInfoAsync and
		/// CreateGroupWithHttpInfoAsync in CreateGroupViaApi and is set back to false after a
		/// successful update. isUpdateTribe does the same for CreateTribe.
		/// </summary>
		public bool isUpdateGroup;
        public bool isUpdateTribe;
        /// <summary>
        /// isDeleteOptionVisible and isUnchecked pick the branch that DeleteOperation runs. When
        /// the option is visible, it removes the single tapped tribe or group. When the option is
        /// hidden and isUnchecked is set, it removes the selected groups in bulk.
        /// </summary>
        private bool isDeleteOptionVisible;
        private bool isDeleteIconVisible;
        private bool isUnchecked;
        private bool isCameraViewVisible;
        private bool ischecked;
        private bool isTribeBtnVisible;
        private bool isStkSmartGroupVisible;
        private bool isSmartUsersVisible;
        private bool isSmartSeeAllUsersVisible;
        private bool isReasonToCancelVisible;
        private bool isTribeListVisible;
        private bool isStackTribeMessageVisible;
        /// <summary>
        /// groupId and tribeId identify the record that an update targets; they are sent as groupID
        /// in the update request.
        /// </summary>
        private int groupId;
		private int tribeId;
        /// <summary>
        /// Image value sent with update requests. Create requests send a fixed image identifier
        /// instead.
        /// </summary>
        public string groupImage;
        public string tribeImage;
        private string deleteText;
        private string userId;
        private string labelInterests;
        private string labelUsers;
        private string groupIcon;
        private string groupName;
        private string tribeName;
        private string tribeIcon;
        private string newGroupName;
        private string contactUsName;
        private string contactUsEmail;
        private string contactUsMessage;
        private bool isGroupsListVisible;
        private bool isStackGroupMessageVisible;
        private string reasonToCancelMessage;
        private Color labelSmallUserTextColor;
        private Color labelSmallIntrestTextColor;
        /// <summary>
        /// Resolved from ServiceContainer in the constructor rather than created here.
        /// </summary>
        private CreateEventViewModel createEventViewModel;
        private int _tapCount;
        private ObservableCollection<TribeDetail> tribesListItems;
        private string newTribeName;
        /// <summary>
        /// Used by SignOut to record that the user is no longer logged in.
        /// </summary>
        private IUserService userService;
        #endregion
        #region Public
        public List<ResponseArray> UserDetailsList;
        /// <summary>
        /// Search results with already selected users removed. GetSearchedUsers fills it and
        /// ClearFields empties it.
        /// </summary>
        public List<SearchUserObject> UsersList;
        public string UpdatedUserLocation;
        public string firstNameUser;
        public bool IsNotificationEnabled;
        public bool IsDisplayEmailEnabled;
        public bool IsDisplayContactEnabled;
        public string lastNameUser;
        public string mobileUser;
        public string userImage;
        public int GroupMembersCount;
        public int TappedTribeId;
        /// <summary>
        /// Read by GetEventsViaApi and GetGroups and passed on to SetEventList, where only the
        /// value MyEvents Upcoming turns on the cross-icon check.
        /// </summary>
        public string pageType;
        public string uniqueImageName;
        public GroupsMenu groupsMenuType;
        public string pageTypeUser;
        /// <summary>
        /// Accumulates every event row that SetEventList builds, across all pages. EventList is
        /// pointed at this same collection after each page.
        /// </summary>
        public ObservableCollection<EventListing> templist;
        /// <summary>
        /// Collects groups removed by the bulk delete in DeleteOperation. Nothing in this class
        /// clears it, so entries from earlier deletes stay and are looked up again in GroupsList on
        /// the next bulk delete.
        /// </summary>
        public ObservableCollection<Groups> tempGroupList;
        public ObservableCollection<ResponseArray> TribesList;
        public ObservableCollection<ResponseArray> SuggestedTribeUserList;
        public ObservableCollection<TribeDetail> tempTribeList;
        /// <summary>
        /// Ids of the item a tap selected. CancelEvent reads TappedEventToCancelId, DeleteOperation
        /// reads TappedGroupId and TappedTribeId, and RemoveUserFromGroup reads
        /// TappedUserToRemoveId.
        /// </summary>
        public int TappedEventToCancelId;
        public int TappedGroupId;
        public int TappedUserToRemoveId;
        /// <summary>
        /// Gets the load more command.
        /// </summary>
        /// <value>The load more.</value>
        public ICommand LoadMore { get; private set; }
        public ICommand LoadMoreGroups { get; private set; }
        public ICommand LoadMoreTribes { get; private set; }
        public ICommand LoadMoreSuggestedUsers { get; private set; }
        public ICommand DeleteClick { get; private set; }
        public ICommand DeleteUserClick { get; private set; }
        public ICommand StkSmartGrpTapped { get; private set; }
        public ICommand CreateGroupClick { get; private set; }
        public ICommand ContactUsClick { get; private set; }
        public ICommand CreateTribeClick { get; private set; }
        /// <summary>
        /// Each property below stores its backing field and raises PropertyChanged with its own
        /// name so that bound views refresh. The string passed must match the property name
        /// exactly, including spellings such as FirstButtontext, or the binding will not update.
        /// </summary>
        public ObservableCollection<UserInfo> ListSuggestedUsers
        {																																																											
            get { return listSuggestedUsers; }
            set 
            {
				listSuggestedUsers = value;
				OnPropertyChanged("ListSuggestedUsers");
			}
        }
        public ObservableCollection<TribeDetail> TribesListItems
        {
            get { return tribesListItems; }
            set
            {
                tribesListItems = value;
                OnPropertyChanged("TribesListItems");
            }
        }
        public string NewTribeName
        {
            get { return newTribeName; }
            set
            {
                newTribeName = value;
                OnPropertyChanged("NewTribeName");
            }
        }
        public string WebHeaderText
        {
            get { return webHeaderText; }
            set
            {
                webHeaderText = value;
                OnPropertyChanged("WebHeaderText");
            }
        }
        public ObservableCollection<ResponseArray> MyEventsList
        {
            get { return myEventsList; }
            set
            {
                myEventsList = value;
                OnPropertyChanged("MyEventsList");
            }
        }

        public ObservableCollection<EventListing> EventList
        {
            get { return eventList; }
            set
            {
                eventList = value;
                OnPropertyChanged("EventList");
            }
        }

        public ObservableCollection<UserInfo> ListUsersOnDetail
        {
            get { return listUsersOnDetail; }
            set
            {
                listUsersOnDetail = value;
                OnPropertyChanged("ListUsersOnDetail");
            }
        }
        public ObservableCollection<Groups> GroupsListElements
        {
            get { return groupsListElements; }
            set
            {
                groupsListElements = value;
                OnPropertyChanged("GroupsListElements");
            }
        }
        public bool IsEventListVisible
        {
            get { return isEventListVisible; }
            set
            {
                isEventListVisible = value;
                OnPropertyChanged("IsEventListVisible");
            }
        }
        public bool IsStackGroupMessageVisible
        {
            get { return isStackGroupMessageVisible; }
            set
            {
                isStackGroupMessageVisible = value;
                OnPropertyChanged("IsStackGroupMessageVisible");
            }
        }
        public bool IsTribeListVisible
        {
            get { return isTribeListVisible; }
            set
            {
                isTribeListVisible = value;
                OnPropertyChanged("IsTribeListVisible");
            }
        }
        public bool IsStackTribeMessageVisible
        {
            get { return isStackTribeMessageVisible; }
            set
            {
                isStackTribeMessageVisible = value;
                OnPropertyChanged("IsStackTribeMessageVisible");
            }
        }
        public bool IsGroupsListVisible
        {
            get { return isGroupsListVisible; }
            set
            {
                isGroupsListVisible = value;
                OnPropertyChanged("IsGroupsListVisible");
            }
        }
        public bool IsStackMessageVisible
        {
            get { return isStackMessageVisible; }
            set
            {
                isStackMessageVisible = value;
                OnPropertyChanged("IsStackMessageVisible");
            }
        }
        public string ReasonToCancelMessage
        {
            get { return reasonToCancelMessage; }
            set
            {
                reasonToCancelMessage = value;
                OnPropertyChanged("ReasonToCancelMessage");
            }
        }
        public string DeleteDialogText
        {
            get { return deleteDialogText; }
            set
            {
                deleteDialogText = value;
                OnPropertyChanged("DeleteDialogText");
            }
        }
        public string ContactUsName
        {
            get { return contactUsName; }
            set
            {
                contactUsName = value;
                OnPropertyChanged("ContactUsName"); 
            }
        }
        public string ContactUsEmail
        {
            get { return contactUsEmail; }
            set
            {
                contactUsEmail = value;
                OnPropertyChanged("ContactUsEmail");
            }
        }
        public string ContactUsMessage
        {
            get { return contactUsMessage; }
            set
            {
                contactUsMessage = value;
                OnPropertyChanged("ContactUsMessage");
            }
        }
        public string GroupInterestsLabel
        {
            get { return groupInterestsLabel; }
            set
            {
                groupInterestsLabel = value;
                OnPropertyChanged("GroupInterestsLabel");
            }
        }
        public string FirstButtontext
        {
            get { return firstButtonText; }
            set
            {
                firstButtonText = value;
                OnPropertyChanged("FirstButtontext");
            }
        }
        public string SecondButtonText
        {
            get { return secondButtonText; }
            set
            {
                secondButtonText = value;
                OnPropertyChanged("SecondButtonText");
            }
        }
        public string ThirdButtonText
        {
            get { return thirdButtonText; }
            set
            {
                thirdButtonText = value;
                OnPropertyChanged("ThirdButtonText");
            }
        }
        public string GroupIcon
        {
            get { return groupIcon; }
            set
            {
                groupIcon = value;
                OnPropertyChanged("GroupIcon");
            }
        }
		public string TribeIcon
        {
            get { return tribeIcon; }
            set
            {
                tribeIcon = value;
                OnPropertyChanged("TribeIcon");
            }
        }
        public bool IsInterestsVisible
        {
            get { return isInterestsVisible; }
            set
            {
                isInterestsVisible = value;
                OnPropertyChanged("IsInterestsVisible");
            }
        }
        public bool IsCrossIconVisible
        {
            get { return isCrossIconVisible; }
            set
            {
                isCrossIconVisible = value;
                OnPropertyChanged("IsCrossIconVisible");
            }
        }
        public string NewGroupName
        {
            get { return newGroupName; }
            set
            {
                newGroupName = value;
                OnPropertyChanged("NewGroupName");
            }
        }
        public Color LabelSmallUserTextColor
        {
            get { return labelSmallUserTextColor; }
            set
            {
                labelSmallUserTextColor = value;
                OnPropertyChanged("LabelSmallUserTextColor");
            }
        }
        public Color LabelSmallIntrestTextColor
        {
			get { return labelSmallIntrestTextColor; }
            set
			{
				labelSmallIntrestTextColor = value;
				OnPropertyChanged("LabelSmallIntrestTextColor");
			}
        }
        public bool IsDeleteIconVisible
        {
            get { return isDeleteIconVisible; }
            set
            {
                isDeleteIconVisible = value;
                OnPropertyChanged("IsDeleteIconVisible");
            }
        }
        public bool Ischecked
        {
            get { return ischecked; }
            set
            {
                ischecked = value;
                OnPropertyChanged("Ischecked");
            }
        }
        public bool IsCameraViewVisible
        {
            get { return isCameraViewVisible; }
            set
            {
                isCameraViewVisible = value;
                OnPropertyChanged("IsCameraViewVisible");
            }
        }
        public bool IsUnchecked
        {
            get { return isUnchecked; }
            set
            {
                isUnchecked = value;
                OnPropertyChanged("IsUnchecked");
            }
        }
        public bool IsTribeBtnVisible
        {
            get { return isTribeBtnVisible; }
            set
            {
                isTribeBtnVisible = value;
                OnPropertyChanged("IsTribeBtnVisible");
            }
        }
        public string LabelInterests
        {
            get { return labelInterests; }
            set
            {
                labelInterests = value;
                OnPropertyChanged("LabelInterests");
            }
        }
        public ObservableCollection<ResponseArray> GroupsList
        {
            get { return groupsList; }
            set
            {
                groupsList = value;
                OnPropertyChanged("GroupsList");
            }
        }

		public int TribeId
		{
			get { return tribeId; }
            set
            {
                tribeId = value;
                OnPropertyChanged("TribeId");
            }
		}

        public int GroupId
        {
            get { return groupId; }
            set
            {
                groupId = value;
                OnPropertyChanged("GroupId");
            }
        }
        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                OnPropertyChanged("UserId");
            }
        }
        public string DeleteText
        {
            get { return deleteText; }
            set
            {
                deleteText = value;
                OnPropertyChanged("DeleteText");
            }
        }
        public bool IsDeleteOptionVisible
        {
            get { return isDeleteOptionVisible; }
            set
            {
                isDeleteOptionVisible = value;
                OnPropertyChanged("IsDeleteOptionVisible");
            }
        }
        public bool IsStkSmartGroupVisible
        {
            get { return isStkSmartGroupVisible; }
            set
            {
                isStkSmartGroupVisible = value;
                OnPropertyChanged("IsStkSmartGroupVisible");
            }
        }
        public bool IsReasonToCancelVisible
        {
            get { return isReasonToCancelVisible; }
            set
            {
                isReasonToCancelVisible = value;
                OnPropertyChanged("IsReasonToCancelVisible");
            }
        }
        public bool IsSmartUsersVisible
        {
            get { return isSmartUsersVisible; }
            set
            {
                isSmartUsersVisible = value;
                OnPropertyChanged("IsSmartUsersVisible");
            }
        }
        public bool IsSmartSeeAllUsersVisible
        {
            get { return isSmartSeeAllUsersVisible; }
            set
            {
                isSmartSeeAllUsersVisible = value;
                OnPropertyChanged("IsSmartSeeAllUsersVisible");
            }
        }
        public string LabelUsers
        {
            get { return labelUsers; }
            set
            {
                labelUsers = value;
                OnPropertyChanged("LabelUsers");
            }
        }
        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
                OnPropertyChanged("GroupName");
            }
        }

		public string TribeName
        {
            get { return tribeName; }
            set
            {
                tribeName = value;
                OnPropertyChanged("TribeName");
            }
        }

        /// <summary>
        /// Page counters start at 1. SetEventList increments pageNo after each page it renders and
        /// treats any value below 2 as the first page. That decides whether an empty response shows
        /// the no-events message or keeps the rows already loaded.
        /// </summary>
        public int pageNo = 1;
        public int pageNoGroup = 1;
        public int pageNoUser = 1;
        public int pageNoTribe = 1;
        public int pageNoSuggestedGroups = 1;
        #endregion
        /// <summary>
        /// Creates the API clients, binds every command, and creates the collections that the
        /// methods here add to, so they are not null when a command first runs. The event list and
        /// the smart-group and suggested-user areas start visible, and the interests area starts
        /// hidden.
        /// </summary>
        public ProfileViewModel()
        {
            IsEventListVisible = true;
            IsInterestsVisible = false;
            profileApi = new ProfileApi();
            eventsApi = new EventsApi();
            groupsApi = new GroupsApi();
            userApi = new UserApi();
            tribesApi = new TribesApi();
            // LoadMore pages through events. LoadMoreGroups fetches group data and passes it,
            // together with GroupsList, to SetGroupList each time it fires.
            LoadMore = new Command(GetEventList);
            LoadMoreGroups = new Command(async () => SetGroupList(await GetProfileGroupsListData(), GroupsList));
            LoadMoreTribes = new Command(LoadTribes);
            LoadMoreSuggestedUsers = new Command(LoadSmartUsers);
            DeleteUserClick = new Command(ConfirmToDeleteMemberBtnClick);
            ContactUsClick = new Command(ContactUsCommand);
            CreateTribeClick = new Command(Done);
            templist = new ObservableCollection<EventListing>();
            tempGroupList = new ObservableCollection<Groups>();
            MyEventsList = new ObservableCollection<ResponseArray>();
            GroupsList = new ObservableCollection<ResponseArray>();
            GroupInterestList = new List<InterestActivity>();
            TribesList = new ObservableCollection<ResponseArray>();
            SuggestedTribeUserList = new ObservableCollection<ResponseArray>();
            tempTribeList = new ObservableCollection<TribeDetail>();
            // Both small labels start transparent, so they stay invisible until something sets a
            // real colour.
            LabelSmallIntrestTextColor = Color.Transparent;
            LabelSmallUserTextColor = Color.Transparent;
			DeleteClick = new Command(DeleteMyOrganizedEventCommand);
			CreateGroupClick = new Command(CreateGroup);
            StkSmartGrpTapped = new Command(SmartGrpSuggestions);
            createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
            LabelInterests = "Intrest";
            // Writes the backing field rather than LabelUsers, so no PropertyChanged is raised for
            // this initial text.
            labelUsers = "Add People";
            UserInfoList = new ObservableCollection<UserInfo>();
            TribeUsersList = new ObservableCollection<UserInfo>();
            SuggestedUserList = new ObservableCollection<UserInfo>();
            SelectedUsersList = new ObservableCollection<UserInfo>();
            SelectedIntrestsList = new List<InterestActivity>();
            UsersList = new List<SearchUserObject>();
            IsStkSmartGroupVisible = true;
            IsSmartUsersVisible = true;
            userService = new UserService();
        }

        /// <summary>
        /// Signs out by deleting the user's notification blob from storage, then resetting local
        /// state and returning to the start page. The blob name is an email address with special
        /// characters stripped and PageHelper.NotifcationSuffix appended. The address comes from
        /// the first stored UserInfo entry when one exists, and from Settings.LastLoggedInUser
        /// otherwise.
        /// </summary>
        async void SignOut()
        {
            try
            {
                // The URL is built as BlobUri + Container + file + AccessToken. Both BlobUri and
                // Container therefore end in a slash, and AccessToken has to stay last because it
                // is the query string.
                PageHelper.BlobUri = App.ServerUrl + "/";
                PageHelper.Container = "vnmpushuserimages/";
                PageHelper.AccessToken = "?p=a&st=2017-07-30T14%3A22%3A00Z&se=2050-01-01T15%3A22%3A00Z&spr=https&sv=2015-04-05&sig=YOUR_SAS_SIGNATURE&sr=c";
                string file;
                if (App.Current.Properties.ContainsKey("UserInfo"))
                {
                    // An empty stored list makes First throw. The catch then shows the generic
                    // error, and nothing local is reset.
                    var responeData = (List<ResponseArray> )App.Current.Properties["UserInfo"];
                    file = PageHelper.RemoveSpecialCharacters( responeData.First().EmaiId) + PageHelper.NotifcationSuffix;

                }
                else
                {
                    file = PageHelper.RemoveSpecialCharacters(Settings.LastLoggedInUser) + PageHelper.NotifcationSuffix;
                }

                // Each sign-out creates its own HttpClient with these two headers, so they do not
                // affect any other request.
                var client = new HttpClient();
                string combinedUrl = PageHelper.BlobUri + PageHelper.Container + file + PageHelper.AccessToken;
                client.DefaultRequestHeaders.Add("log", "no");
                client.DefaultRequestHeaders.Add("x-ms-blob-type", "Block");
                // No conditional header is sent: If-None-Match: * would make the delete fail with
                // precondition failed whenever the blob exists.

                HttpResponseMessage response = await client.DeleteAsync(combinedUrl);
                // A 404 counts as success: when there is no blob to delete, sign-out can still
                // complete.
                if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.NotFound)
                {
					// Local cleanup runs only after the delete succeeds. SaveLoginStateAsync is
					// not awaited, so the switch to StartPage does not wait for the saved state.
					App.Current.Properties.Remove("UserInfo");
					Settings.NotificationCounter = 0;
					Application.Current.MainPage = new NavigationPage(new StartPage());
					userService.SaveLoginStateAsync(false);
					MyEventsList.Clear();
                }
                else
                {
                    // On failure, UserInfo and the settings are left as they were, so the user
                    // stays signed in and can try again.
                    await App.Instance.Alert("Sorry!!", "Some Error occurred. Please Try Again", "Ok");
                    Debug.WriteLine("Error");
                }
            }

            catch (Exception ex)
            {
                await App.Instance.Alert("Sorry!!", "Some Error occurred. Please Try Again", "Ok");
                ex.StackTrace.ToString();
            }


        }
        /// <summary>
        /// Sends either an update of the group identified by GroupId or a new group built from
        /// NewGroupName and the current selections. On HTTP 200 it stores the name, interests and
        /// users in PageHelper for the Groups page, clears the form and opens MainPage on the
        /// Groups tab. On 206 it only shows an error alert.
        /// </summary>
        async void CreateGroupViaApi()
        {
			try
			{
				if(isUpdateGroup)
				{ 
					// Like the create path, update sends ToList copies of SelectedUsersList and
					// SelectedIntrestsList, so the PageHelper.AddGroupUsers and AddEventIntrests
					// assigned below survive ClearFields.
					var UpdateGroupDetails = new GroupDetail()
					{
						name = NewGroupName,
						groupID = GroupId,
						users = SelectedUsersList.ToList(),
						intrests = SelectedIntrestsList.ToList(),
						image = groupImage,
					};
					// IsLoading is switched on just before the request and off again in each
					// handled outcome and in the catch.
					IsLoading = true;
					var result = await groupsApi.UpdateGroupWithHttpInfoAsync(UpdateGroupDetails);
					if (result != null && result.StatusCode == HttpStatusCode.OK)
					{
                        PageHelper.AddGroupSuccess = "UpdatedGroup";
                        PageHelper.AddGroupName = UpdateGroupDetails.name;
                        PageHelper.AddEventIntrests = UpdateGroupDetails.intrests;
                        PageHelper.AddGroupUsers = UpdateGroupDetails.users;
                        
						IsLoading = false;
                        // ClearFields resets both the group and the tribe form. isUpdateGroup then
                        // returns to false, so the next save creates a new group unless an update
                        // is set up again.
                        ClearFields();
                        isUpdateGroup = false;
                        // The alert is awaited before navigation, so the form is already cleared
                        // while it is showing.
                        await PageHelper.DisplayAlert("Updation Successful!", "This group has been updated.", "Close");
                        App.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Groups));
                    }
                    else if (result.StatusCode == HttpStatusCode.PartialContent)
					{
						IsLoading = false;
						await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
					}
				}
				else
				{
					// New groups get a fixed image identifier rather than groupImage.
					var gDetails = new CreateGroupApi()
					{
                        name = NewGroupName,
                        image = "cda50e0e-4f93-4f8b-b681-ea966efb5df4",
						users = SelectedUsersList.ToList(),
						intrests = SelectedIntrestsList.ToList()
					};
					IsLoading = true;
					var result = await groupsApi.CreateGroupWithHttpInfoAsync(gDetails);
					if (result != null && result.StatusCode == HttpStatusCode.OK)
					{
                        PageHelper.AddGroupSuccess = "CreatedGroup";
                        PageHelper.AddGroupName = gDetails.name;
                        PageHelper.AddEventIntrests = gDetails.intrests;
                        PageHelper.AddGroupUsers = gDetails.users;
						IsLoading = false;
                        ClearFields();
                        await PageHelper.DisplayAlert("Creation Successful!","The group has been created. It will be added on 'My Group' once approved by the Admin.","Close");
                        App.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Groups));

                    }
                    else if (result.StatusCode == HttpStatusCode.PartialContent)
					{
						IsLoading = false;
						await PageHelper.DisplayAlert("Oops!","There was some technical fault. Please try again after sometime.","Ok");
					}
				}
			}
			catch (Exception ex)
			{
				IsLoading = false;
				ex.StackTrace.ToString();
			}
        }

        /// <summary>
        /// Follows the same flow as CreateGroupViaApi, but for tribes. isUpdateTribe chooses an
        /// update that sends TribeId and tribeImage; otherwise it creates a tribe with NewTribeName
        /// and a fixed image identifier. Success opens MainPage on the Tribes tab. Both paths write
        /// PageHelper.AddEventIntrests, the same field the group paths use.
        /// </summary>
        async void CreateTribe()
        {
            try
            {
                if (isUpdateTribe)
                {
                    var UpdateTribeDetails = new GroupDetail()
                    {
                        name = NewTribeName,
                        groupID = TribeId,
                        users = SelectedUsersList.ToList(),
                        intrests = SelectedIntrestsList.ToList(),
                        image = tribeImage,
                    };
                    IsLoading = true;
                    var result = await tribesApi.UpdateTribeWithHttpInfoAsync(UpdateTribeDetails);
                    if (result != null && result.StatusCode == HttpStatusCode.OK)
                    {
                        IsLoading = false;
                        ClearFields();
                        // Resetting the flag makes the next save create a tribe unless an update
                        // is set up again.
                        isUpdateTribe = false;
                        await PageHelper.DisplayAlert("Updation Successful!", "This tribe has been updated.", "Close");
                        // Unlike the group path, the PageHelper tribe values are assigned after
                        // ClearFields and after the alert. The request holds copies of the users
                        // and interests, so they survive the clearing, as the name does.
                        PageHelper.AddTribeUsers = UpdateTribeDetails.users;
                        PageHelper.AddTribeSuccess = "UpdatedTribe";
                        PageHelper.AddTribeName = UpdateTribeDetails.name;
                        PageHelper.AddEventIntrests = UpdateTribeDetails.intrests;
                        App.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Tribes));
                    }
                    else if (result.StatusCode == HttpStatusCode.PartialContent)
                    {
                        IsLoading = false;
                        await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
                    }
                }
                else
                {
                    var tDetails = new CreateTribeApi()
                    {
                        name = NewTribeName,
                        image = "1e41f6e4-db5b-439d-bb6f-6896c7f86f62",
                        users = SelectedUsersList.ToList(),
                        intrests = SelectedIntrestsList.ToList()
                    };
                    IsLoading = true;
                    var result = await tribesApi.CreateTribeWithHttpInfoAsync(tDetails);
                    if (result != null && result.StatusCode == HttpStatusCode.OK)
                    {
                        PageHelper.AddTribeUsers = tDetails.users;
                        // The create path stores the text CreatedGroup as the tribe success
                        // marker, the same text the group create path stores, so any code reading
                        // AddTribeSuccess has to match that exact text.
                        PageHelper.AddTribeSuccess = "CreatedGroup";
                        PageHelper.AddTribeName = tDetails.name;
                        PageHelper.AddEventIntrests = tDetails.intrests;
                        IsLoading = false;
                        ClearFields();
                        await PageHelper.DisplayAlert("Creation Successful!", "The Tribe has been created successfully. It will be added on 'My Tribe' once approved by the Admin.", "Close");
                        App.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Tribes));
                    }
                    else if (result.StatusCode == HttpStatusCode.PartialContent)
                    {
                        IsLoading = false;
                        await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;
                ex.StackTrace.ToString();
            }
        }
		/// <summary>
		/// Runs a keyword search and replaces UsersList with the hits that are not already
		/// selected. It returns true in every case, including a null result or an exception, so the
		/// value does not signal failure. On a null result, UsersList keeps its previous contents.
		/// Example: hits with ids 3, 5 and 8 and a selected user with UserId 5 leave UsersList
		/// holding 3 and 8.
		/// </summary>
		public async Task<bool> GetSearchedUsers(string searchKeyword)
		{
            try
            {
                var results = await userApi.UserSearchAsync(searchKeyword);
                if (results != null)
                {

                    UsersList.Clear();
                    List<SearchUserObject> alreadySelected = new List<SearchUserObject>();
                    // The search results replace UsersList. Users already in SelectedUsersList are
                    // then removed, matching their ids.
                    // Removal is done in a second pass because removing inside the foreach over
                    // UsersList would throw.
                    UsersList.AddRange(results);
                    foreach (var detail in UsersList)
                    {
                        var id1 = detail.id;
                        // If the selected list holds the same id twice, the hit is added to
                        // alreadySelected twice. The second Remove then returns false and leaves
                        // UsersList unchanged.
                        foreach (var selecteUser in SelectedUsersList)
                        {
                            if (id1 == selecteUser.UserId)
                            {
                                alreadySelected.Add(detail);
                            }
                        }
                    }
                    foreach (var userInfo in alreadySelected)
                    {
                        UsersList.Remove(userInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return true;
        }

        /// <summary>
        /// Validates the contact form and sends it. On HTTP 200 it copies the entered name, email
        /// and message into PageHelper and then replaces MainPage with ContactUsPage.
        /// </summary>
        async void PostContactData()
		{
			try
			{
                // The nothing-entered alert appears only when all three fields are null. If any
                // one field has been set, including to an empty string, the code moves on to the
                // email check.
                bool result = TextValidations.IsValidEmail(ContactUsEmail);
                if (ContactUsMessage == null && ContactUsName == null && ContactUsEmail == null)
				{
					await App.Instance.Alert("Please enter some text to send.", "Oops!", "Ok");
				}
				else if (!result)
				{
					await App.Instance.Alert("Email Id is not valid", "Oops!", "Ok");
				}
				else
				{
					var userDetails = new ContactUsApi()
					{
						email=ContactUsEmail,
						name=ContactUsName,
						message=ContactUsMessage
					};
					IsLoading = true;
					var response = await profileApi.ContactUsAsync(userDetails);
					// StatusCode is compared as a string here. 200 means success, 401 asks the
					// user to restart for re-authentication, and any other non-null response gets
					// the generic error.
					if (response != null && response.StatusCode == "200")
					{
						IsLoading = false;
						// Empties the DefaultHeader collection of this client's configuration
						// right after the successful call, before the alert and the navigation.
						profileApi.ApiClient.Configuration.DefaultHeader.Clear();
						await App.Instance.Alert("Your request was submitted succesfully!", "Our administrator will contact you within 7 business days.", "Ok");

                        PageHelper.ContactUsName = ContactUsName;
                        PageHelper.ContactUsEmail = ContactUsEmail;
                        PageHelper.ContactUsMessage = ContactUsMessage;

                        App.Current.MainPage = new NavigationPage(new ContactUsPage());
                    }
                    else if (response.StatusCode == "401")
                    {
                        IsLoading = false;
                        await App.Instance.Alert("Your session has expired. Please restart the app for re-authentication", "Oops!", "Ok");

                    }
                    else
                    {
                        IsLoading = false;
                        await App.Instance.Alert("There was some technical fault. Please try again after sometime.", "Oops!", "Ok");
                    }
				}
			}
			catch (Exception ex)
			{
                IsLoading = false;
                await App.Instance.Alert("There was some technical fault. Please try again after sometime.", "Oops!", "Ok");
                ex.StackTrace.ToString();

			}
		}
        /// <summary>
        /// Resets the create and edit form for both groups and tribes. Names, selected users and
        /// interests, search results and UserInfoList are emptied. GroupId, TribeId, the images and
        /// the update flags are left as they are.
        /// </summary>
        private void ClearFields()
        {
            NewGroupName = String.Empty;
            NewTribeName = String.Empty;
            SelectedUsersList.Clear();
            SelectedIntrestsList.Clear();
            GroupInterestList.Clear();
            UsersList.Clear();
            UserInfoList.Clear();
            GroupInterestsLabel = String.Empty;
        }
        /// <summary>
        /// Only ever shows the suggested-users area; nothing in this method hides it again.
        /// </summary>
        private void SmartGrpSuggestions()
        {
            IsSmartUsersVisible = true;
        }
        /// <summary>
        ///  For Loading/fetching nexts events based on page no
        /// </summary>
        /// <returns>The events.</returns>
        /// <param name="pageNo">Page no.</param>
        /// <param name="pageTypes">It can be 'My Events' or 'My Groups'.</param>
        private async Task<bool> GetEventsViaApi(int pageNo, string pageTypes)
        {
            bool result = false;
            try
            {
                // Requests one page of at most 20 events of all types for the profile events view.
                // pageNo picks the page and pageTypes is sent as the PageType.
                var obj = new RequestEventsApi()
                {
                    Limit = 20,
                    PageNo=pageNo,
                    PageType = pageTypes,
                    ProfilePage="Myevents",
                    SortBy = "Default",
                    Type = "All",                    ///all/public/private
                     
                };
                var res = await eventsApi.GetEventsAsync(obj);
                if(res!=null)
                {
                    // The rows are rendered with the pageType field rather than the pageTypes
                    // argument sent to the server, so the cross-icon rule follows whatever that
                    // field holds.
                    SetEventList(true,res.ResponseArray, pageType);
                    result = true;                   
                }
                else
                {
                    // A null result while pageNo is below 2 shows the no-events message. On later
                    // pages it just rebinds the rows already loaded.
                    SetEventList(false, null, pageType);
                    result = false;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as an expired token, ends in the error alert and a false
                // result.
                result = false;
                ///for token expire etc
                await App.Instance.Alert("There was some technical fault. Please try again after sometime.", "Oops", "Close");
                e.StackTrace.ToString();
            }

            return result;
        }
        ///for setting up the list
        public async void GetEventList()
        {
            try
            {
                if (eventFirstTime == true || eventCount != 20)
                {
                    // eventFirstTime is cleared before loading starts. After that, further
                    // triggers start a load only while eventCount differs from 20.
                    eventFirstTime = false;
                    IsLoading = true;
                    GetMyEvents();
                }
            }
            catch(Exception ex)
            {
                ex.StackTrace.ToString();
            }
        }
        /// <summary>
        /// The ObservableCollection -- EventList is set here
        /// </summary>
        /// <param name="isList">Determines whether the parameter -list is to be set or not.
        /// This is to handle the case when there is no events created for the user. In that case, we show a Stack layout saying -<--No Created events-->
        /// and we don't need to set the list.
        /// </param>
        /// <param name="list">To be set.</param>
        /// <param name="pageType">It can have 2 values - 
        /// 'MyEvents Upcoming' - in this case, we show the cross icon to the each list element --BUT providing functionality only for the 'Upcoming' events.
        /// NOTE: THE CROSS ICON IS NOT SHOWN IN 'My Groups' --for the obvious reason that we don't need an option for deleting an existing group.
        /// 'MyEvents Past' -- no cross icon.
        /// </param>
        private void SetEventList(bool isList, ObservableCollection<ResponseArray> list, string pageType)
        {
            // Two paths share this loop body: page 1 and later pages. Page 1 clears
            // MyEventsList before swapping EventList, later pages swap first.
            // Both paths append to templist, so EventList keeps growing across pages and is never
            // reset here.
            if (isList && pageNo < 2)
            {
                IsEventListVisible = true;
                // The list replaces the no-events message whenever any rows arrive.
                IsStackMessageVisible = false;
                // colorIndex cycles the row colours in the order 0,1,2,0,1,2. The default branch
                // resets it to 0 and then increments it to 1. Rows therefore come out #1485e6,
                // #192249, #59c4f3 and then repeat. The cycle restarts at the top of every page,
                // so each page begins with #1485e6.
                int colorIndex = 0;
                
                foreach (var result in list)
                {
                    string eventdteTime = string.Empty;
                    // The row gets a date line only when both StartDate and StartTime are
                    // non-empty. The joined text is parsed with the current culture. Because it
                    // carries no offset, ToLocalTime treats it as UTC before converting it to the
                    // device zone. The result reads as an upper-cased short weekday, month and
                    // day, then a 12-hour time with AM or PM.
                    if (!String.IsNullOrEmpty(result.StartDate) && !String.IsNullOrEmpty(result.StartTime))
                    {
                        var dt = DateTime.Parse(result.StartDate + " " + (result.StartTime));
                        var localTime = dt.ToLocalTime();
                        eventdteTime = localTime.ToString("ddd, MMM dd").ToUpperInvariant() + ", " + localTime.ToString("h:mm tt");
                    }

                    string color;
                    switch(colorIndex)
                    {
                        case 1:
                            color = "#192249";
                            colorIndex = colorIndex + 1;
                            break;
                        case 2:
                            color = "#59c4f3";
                            colorIndex = colorIndex + 1;
                            break;
                        default:
                            colorIndex = 0;
                            color = "#1485e6";
                            colorIndex = colorIndex + 1;
                            break;
                    }
                    // The cross is shown only for MyEvents Upcoming rows whose start date is after
                    // today; an event dated today gets no cross. When this check is skipped, the
                    // row takes whatever IsCrossIconVisible already held from the previous row or
                    // from earlier state.
                    if (result.StartDate != null && pageType == "MyEvents Upcoming")
                    {                       
                        IsCrossIconVisible = Convert.ToDateTime(result.StartDate).Date > DateTime.Now.Date;
                    }
                    // Id must have a value. A null Id makes .Value throw
                    // InvalidOperationException, which the calling method's catch reports with the
                    // error alert. Rows without an image use eventDefaultImage.png.
                    templist.Add(new EventListing
                    {
                        id = result.Id.Value,
                        bgColor = color,
                        name = result.Name,
                        image = String.IsNullOrEmpty(result.Image) ? "eventDefaultImage.png" : PageHelper.GetEventImage(result.Image),
                        event_location = result.EventLocation,
                        dateTimeInfo = eventdteTime,
                        IsCrossVisible = IsCrossIconVisible
                    });
                }

                MyEventsList.Clear();
                // EventList is set to templist itself, not a copy, so rows added to templist later
                // show up through EventList as well.
                EventList = templist;
                // Once pageNo is past 1, every later call takes the later-page branch, or keeps
                // the rows already shown when no list arrives.
                pageNo = pageNo + 1;
                IsLoading = false;
            }
            else if (isList)
            {
                IsEventListVisible = true;
                IsStackMessageVisible = false;
                int colorIndex = 0;
                foreach (var result in list)
                {
                    string color;
                    string eventdteTime = string.Empty;
                    if (!String.IsNullOrEmpty(result.StartDate) && !String.IsNullOrEmpty(result.StartTime))
                    {
                        var dt = DateTime.Parse(result.StartDate + " " + (result.StartTime));
                        var localTime = dt.ToLocalTime();
                        eventdteTime = localTime.ToString("ddd, MMM dd").ToUpperInvariant() + ", " + localTime.ToString("h:mm tt");
                    }
                    switch (colorIndex)
                    {
                        case 1:
                            color = "#192249";
                            colorIndex = colorIndex + 1;
                            break;
                        case 2:
                            color = "#59c4f3";
                            colorIndex = colorIndex + 1;
                            break;
                        default:
                            colorIndex = 0;
                            color = "#1485e6";
                            colorIndex = colorIndex + 1;
                            break;
                    }
                    if (result.StartDate != null && pageType == "MyEvents Upcoming")
                    {
                        IsCrossIconVisible = Convert.ToDateTime(result.StartDate).Date > DateTime.Now.Date;
                    }
                    templist.Add(new EventListing
                    {
                        id = result.Id.Value,
                        bgColor = color,
                        name = result.Name,
                        image = String.IsNullOrEmpty(result.Image)? "eventDefaultImage.png" : PageHelper.GetEventImage(result.Image),
                        event_location = result.EventLocation,
                        dateTimeInfo = eventdteTime,
                        IsCrossVisible = IsCrossIconVisible
                    });                    
                }
                EventList = templist;
                MyEventsList.Clear();
                pageNo = pageNo + 1;
                IsLoading = false;
            }
            else if (!isList && pageNo < 2)
            {
                // Only an empty first page hides the list and shows the no-events message.
                IsEventListVisible = false;
                IsStackMessageVisible = true;
            }
            else
            {
                // A failed later page keeps the rows already loaded and rebinds them.
                EventList = templist;
            }
        }

		/// <summary>
		/// Removes groups or tribes on the server and from the lists on screen. With the delete
		/// option hidden and isUnchecked set, it removes in bulk the groups selected in
		/// PageHelper.GroupsListView. With the option visible, it removes the single tapped tribe
		/// or group, chosen by Settings.SettingsProfilePageType, and then pops the current page.
		/// </summary>
		private async void DeleteOperation()
		{
			try
			{
                // Hides the confirmation dialog before any network work starts.
                PageHelper.IsLoadDeleteDialogVisible = false;
                if (!isDeleteOptionVisible)
                {
                    if (isUnchecked)
                    {
                        var list = PageHelper.GroupsListView.SelectedItems.ToList();
                        var groupIds = new List<int>();
                        foreach (var item in list)
                        {
                            // Each selected item must be a Groups. Its id goes into the bulk
                            // request and into IndividualGroupDetails for one-by-one deletes, and
                            // a copy of the matching GroupsList entry goes into tempGroupList.
                            var detail = item as Groups;
                            groupIds.Add(detail.id);
                            IndividualGrp individualGroup = new IndividualGrp();
                            individualGroup.id = detail.id;
                            IndividualGroupDetails.Add(individualGroup);
                           
                            foreach (var groupItem in GroupsList)
                            {
                                if (groupItem.Id.Equals(detail.id))
                                {
                                    tempGroupList.Add(new Groups
                                    {
                                        id = groupItem.Id.Value,
                                        type = groupItem.Type,
                                        name = groupItem.Name,
                                        image = groupItem.Image,

                                    });

                                }
                            }
                        }
                        var deleteRequest = new AddFavouriteApi()
                        {
                            favourites = groupIds
                        };
                        // Rows are removed from GroupsList before the server answers. This uses a
                        // separate loop because removing while iterating GroupsList above would
                        // throw. FirstOrDefault returns null for an id that is already gone, and
                        // Remove(null) simply returns false.
                        foreach (var group in tempGroupList)
                        {
                            GroupsList.Remove(GroupsList.FirstOrDefault(r => r.Id.Equals(group.id)));
                        }

                        // DeleteCount holds the number of selected items and is shown in the
                        // success alert; for example, three selected rows read as 3 following and
                        // group removed.
                        DeleteCount = list.Count;
                        var result = await groupsApi.GroupDelete2WithHttpInfoAsync(deleteRequest);
                        // The first branch checks PageHelper.IndividualGroupDetails and resets the
                        // selection and delete state. The second checks IndividualGroupDetails and
                        // deletes each group one by one. A failing delete is caught per item, so
                        // the remaining groups are still sent.
                        if (result != null && PageHelper.IndividualGroupDetails.Count==0)
                        {
                            await PageHelper.DisplayAlert("Removal Successful!", DeleteCount + " following and group removed", "Ok");
                            await PageHelper.GroupsListView.ClearSelectedIndex();
                            isUnchecked = false;
                            isDeleteOptionVisible = false;
                            IsDeleteOptionVisible = isDeleteOptionVisible;
                            IsUnchecked = isUnchecked;
                            IsCrossIconVisible = false;
                        }
                        else if (result != null && IndividualGroupDetails.Count > 0)
                        {
                            foreach (var item in IndividualGroupDetails)
                            {
                                try
                                {
                                    var responseGroupRemove = await groupsApi.GroupDeleteAsync(item.id);
                                }
                                catch (Exception e)
                                {
                                    e.StackTrace.ToString();
                                }
                            }
                            await PageHelper.DisplayAlert("Removal Successful!", DeleteCount + " following and group removed", "Ok");
                        }

                    }
                }
                else
                {
                    IsLoading = true;
                    // For a single removal, the tribe path runs when SettingsProfilePageType is
                    // MyTribes; otherwise the group path runs with TappedGroupId.
                    if (Settings.SettingsProfilePageType.Equals("MyTribes"))
                    {
                        var result = await tribesApi.TribeDeleteAsync(TappedTribeId);
                        // A non-empty response string gets the success alert. The local list is
                        // updated and the page is popped either way.
                        if (result != "")
                        {
                            await PageHelper.DisplayAlert("Removal Successful!", "My Tribe removed successfully.", "Ok");
                        }
                        foreach (var tribe in TribesList)
                        {
                            if (tribe.Id.Equals(TappedTribeId))
                            {
                                // The break after Remove is required: continuing the foreach over
                                // the modified TribesList would throw. The items behind
                                // TribesListItems are cleared as well.
                                TribesList.Remove(tribe);
                                TribesListItems.Clear();
                                break;
                            }
                        }
                        await PageHelper.Navigation.PopAsync();
                        IsLoading = false;
                    }
                    else
                    {
                        var result = await groupsApi.GroupDeleteAsync(TappedGroupId);
                        if (result != "")
                        {
                            await PageHelper.DisplayAlert("Removal Successful!", "Following removed successfully.", "Ok");
                        }
                        foreach (var group in GroupsList)
                        {
                            if (group.Id.Equals(TappedGroupId))
                            {
                                // The same rule applies here: the loop must stop right after
                                // removing from GroupsList, and GroupsListElements is emptied
                                // along with it.
                                GroupsList.Remove(group);
                                GroupsListElements.Clear();
                                break;
                            }
                        }
                        await PageHelper.Navigation.PopAsync();
                        IsLoading = false;
                    }
                }
			}
			catch(Exception ex)
			{
                IsLoading = false;
                ex.StackTrace.ToString();
			}
		}

		/// <summary>
		/// Removes the user TappedUserToRemoveId on the server. When the call returns a result, it
		/// also removes that user from the member list on screen; a null result shows the error
		/// alert instead.
		/// </summary>
		private async void RemoveUserFromGroup()
		{
			try
			{
                // The removed user is identified by TappedUserToRemoveId; the client sends it for
                // the group this view model has open (TappedGroupId).
                var result = await profileApi.DeleteUsersFromGroupAsync(TappedUserToRemoveId);
				if (result != null)
				{
					await PageHelper.DisplayAlert("Removal Successful!", "User removed successfully.", "Ok");
					foreach (var user in listUsersOnDetail)
					{
						if (user.UserId.Equals(TappedUserToRemoveId))
						{
							// ListUsersOnDetail and listUsersOnDetail are the same collection, so
							// the second Remove finds nothing and returns false.
							ListUsersOnDetail.Remove(user);
							listUsersOnDetail.Remove(user);
						}
					}

				}
				else
				{
					await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
				}
			}
			catch (Exception ex)
			{
				ex.StackTrace.ToString();
			}
		}

		/// <summary>
		/// Cancels TappedEventToCancelId with ReasonToCancelMessage as the reason. On 200, the user
		/// sees a confirmation and MainPage is replaced with the Profile tab. Only after that are
		/// the reason text, its visibility and Settings.SearchTerm reset.
		/// </summary>
		public async void CancelEvent()
		{
			try
			{
                PageHelper.IsLoadDeleteDialogVisible = false;
                IsLoading = true;
                var request = new CancelEventReqApi()
                {
                    eventID = TappedEventToCancelId,
                    cancelReason = ReasonToCancelMessage
                };
                var response = await eventsApi.CancelEventAsync(request);
                if (response != null && response.StatusCode == "200")
                {
                    // Saved before the reset below empties ReasonToCancelMessage.
                    PageHelper.EventCancelMessage = ReasonToCancelMessage;

                    await PageHelper.DisplayAlert("Event Cancelled!", "The event has been notified as cancelled.", "Ok");

                    App.Current.MainPage = new NavigationPage(new MainPage(ActivePage.Profile));

                    IsLoading = false;
                    IsReasonToCancelVisible = false;
                    ReasonToCancelMessage = string.Empty;
                    Settings.SearchTerm = "";
                }
                else
                {
                    IsLoading = false;
                    await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
                }
			}
			catch (Exception ex)
			{
                IsLoading = false;
                await PageHelper.DisplayAlert("Oops!", "There was some technical fault. Please try again after sometime.", "Ok");
                ex.StackTrace.ToString();
			}
		}
        /// <summary>
        /// Fetches the first page of up to 20 events whose affinity group is the signed-in user,
        /// with affinity type CREATOR and page type MyGroups, and renders them through SetEventList
        /// into the shared event rows. It always asks for page 1, while SetEventList still advances
        /// pageNo after each list it renders.
        /// </summary>
        public async Task<bool> GetGroups()
		{
			bool result = false;
			try
			{
                var response = await eventsApi.GetEventsAsync(pageNo: 1, limit: 20, type: "All", interest: "", subInterest: "", user: "", friendlyUser: "", affinityGroup: Settings.UserID, affinityType: "CREATOR", keyword: "", seed: 0, language: "", location: "", lat: 0, lng: 0, radius: 0, startDate: "", endDate: "", sortBy: "", sortOrder: "", popular: 0, publish: 0, fetchTribePost: false, showSignUps: false, eventId: 0, category: "", profilePage: "", pageType: "MyGroups");
				if (response != null)
				{
                    // A non-null response shows the groups list, hides its empty message, and adds
                    // the rows to templist.
                    IsLoading = false;
					IsGroupsListVisible = true;
					IsStackGroupMessageVisible = false;
                    SetEventList(true,response.ResponseArray, pageType);
					result = true;                      
				}
                else if (response.ResponseArray.Count == 0)
				{
                    IsLoading = false;
					SetEventList(false, null, pageType);
					result = false;
				}
				else
				{
                    IsLoading = false;
					SetEventList(false, null, pageType);
					result = false;
				}
			}
			catch (Exception ex)
			{
                result = false;
                ///for token expire etc
                await App.Instance.Alert("There was some technical fault. Please try again after sometime.", "Oops", "Close");
                ex.StackTrace.ToString();
            }
			// True only when a non-null response was rendered.
			return result;
		}
    }
}
