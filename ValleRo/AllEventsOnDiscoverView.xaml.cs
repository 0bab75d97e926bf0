/*
 * Drives the Discover screen. A tab strip switches between event lists fetched page by page from
 * the server and a paged list of groups with similar interests, and a banner's headings and
 * empty-list messages follow the selected tab. Event pages are requested through
 * GetEventsViewModel.GetEvents using eventsUrl and pageNo; each successful page is formatted and
 * appended to eventLists, and pageNo then advances. Groups keep their own page counter and lists
 * on the view model's profileViewModel. The _tapCount flag is shared by the navigation handlers
 * and GetGroupsList, so only one such action runs at a time: it is set to 1 before the await and
 * back to 0 after it.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CarouselView.FormsPlugin.Abstractions;
using ImageCircle.Forms.Plugin.Abstractions;
using IO.Swagger.Api;
using IO.Swagger.Model;
using Plugin.Connectivity;
using Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace ValleRo
{
	public partial class AllEventsOnDiscoverView : ContentView
	{
		/// <summary>
		/// Resolved from ServiceContainer and used as the view's binding context; its
		/// profileViewModel holds all group-list state, including pageNoGroup, TapCount and the
		/// selected group id.
		/// </summary>
		readonly GetEventsViewModel getEventViewModel;
		readonly CreateEventViewModel createEventViewModel;
		/// <summary>
		/// True after construction and after SetDefaultData, and cleared by SetHeadersAndMessages
		/// on any tab tap; while true on iOS, ListEvents_ItemAppearing waits longer before hiding
		/// the banner.
		/// </summary>
		bool _isFirstAppear;
		/// <summary>
		/// Accumulates every loaded page of the current event tab and is cleared whenever a tab
		/// resets paging; ListEvents_ItemAppearing looks up item positions in it.
		/// </summary>
		readonly ObservableCollection<EventListing> eventLists = new ObservableCollection<EventListing>();
		EventListType eventListType;
		/// <summary>
		/// Next event page to request, starting at 1; a value below 2 means the first page is being
		/// loaded.
		/// </summary>
		int pageNo = 1;
		/// <summary>
		/// Set to true when a page after the first fails; GetEventsList then makes no more requests
		/// until a tab tap or SetDefaultData resets it to false.
		/// </summary>
		bool isLastValueEmty;

		/// <summary>
		/// Index of the previously appeared event row, compared with the current one to tell a
		/// downward scroll.
		/// </summary>
		int _lastItemAppearedIdx;
		int minItem = 4;
		/// <summary>
		/// Key used by SetHeadersAndMessages; "allEvents" has no case there and falls through to
		/// its default branch.
		/// </summary>
		string tabSelected;
		/// <summary>
		/// Base URL of the current event tab, passed with pageNo to GetEvents; the "?page=" suffix
		/// is part of the string.
		/// </summary>
		string eventsUrl;

		/// <summary>
		/// Either 0 or 1; 1 means a navigation or group fetch is in progress, and gated handlers
		/// ignore taps until it returns to 0.
		/// </summary>
		int _tapCount;

		public EventListType CurrentEventListType
		{
			get { return eventListType; }
			set { eventListType = value; }
		}

		readonly Tab1 tab1;

		public AllEventsOnDiscoverView()
		{
			InitializeComponent();
			tab1 = new Tab1();
			getEventViewModel = ServiceContainer.Resolve<GetEventsViewModel>();
			createEventViewModel = ServiceContainer.Resolve<CreateEventViewModel>();
			BindingContext = getEventViewModel;
			// LoadMoreCommand fetches the next event page, and ItemAppearing drives the banner's
			// show and hide.
			listEvents.ItemAppearing += ListEvents_ItemAppearing;
			listEvents.LoadMoreCommand = new Command(GetEventsList);
			SetDefaultData();

			getEventViewModel.CheckAndSetNotificationCount();
			_isFirstAppear = true;
		}

		/// <summary>
		/// Opens the screen on the similar-interest groups tab: highlights that tab, resets the
		/// event paging state, clears the group lists, fetches group page one and wires the group
		/// list's binding and load-more command.
		/// </summary>
		void SetDefaultData()
		{
			TabPageGesture(tab1, lblSimilarInterestEvents, SimilarInterestGroupsEventsBox);
			pageNo = 1;
			eventsUrl = App.ServerUrl + "/api/getinterests/";
			isLastValueEmty = false;
			eventLists.Clear();
			tabSelected = "similarInterest";
			CurrentEventListType = EventListType.SimilarInterestGroups;
			getEventViewModel.profileViewModel.groupsMenuType = GroupsMenu.SimilarGroups;

			listEvents.IsVisible = false;
			listgroups.IsVisible = true;
			// The lists are cleared and pageNoGroup is reset to 1 before GetGroupsList, so the
			// first request starts from page one with nothing left over.
			getEventViewModel.profileViewModel.tempGroupList.Clear();
			getEventViewModel.profileViewModel.GroupsList.Clear();
			getEventViewModel.profileViewModel.pageNoGroup = 1;
			getEventViewModel.profileViewModel.TapCount = 0;
			GetGroupsList();
			listgroups.SetBinding(ItemsView<Cell>.ItemsSourceProperty , new Binding("profileViewModel.GroupsListElements"));
			listgroups.LoadMoreCommand = new Command(GetGroupsList);


			SetHeadersAndMessages();

			// App.UserLocation is comma-separated and only its first part is shown; for example,
			// "Springfield, IL" shows "Springfield". A value without a comma leaves the label
			// unchanged, and a blank first part clears the stored location and shows "Set
			// Location".
			if (!string.IsNullOrEmpty(App.UserLocation))
			{
				string[] splitLocationArray = App.UserLocation.Split(',');
				if (splitLocationArray.Length > 1)
				{
					locationText.Text = splitLocationArray[0].Trim();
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
			// Set again after SetHeadersAndMessages, because that method clears it.
			_isFirstAppear = true;
		}

		/// <summary>
		/// If the device is offline, the handler alerts and resets the gate without navigating;
		/// otherwise the gate stays at 1 until the modal page push completes.
		/// </summary>
		async void UserLocationTapped(object sender, EventArgs e)
		{
			if (_tapCount < 1)
			{
				_tapCount = 1;
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					_tapCount = 0;
					return;
				}
				await Navigation.PushModalAsync(new SearchLocationPage("location", false));
				_tapCount = 0;
			}
		}

		async void NotificationTapped(object sender, EventArgs e)
		{
			if (_tapCount < 1)
			{
				_tapCount = 1;
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					_tapCount = 0;
					return;
				}
				// Marks notifications as read in settings and switches the icon back before the
				// notifications page opens.
				AppSettings.AddOrUpdateValue("NewNotification", "False");
				getEventViewModel.NotificationImage = "notification.png";
				await Navigation.PushModalAsync(new NotificationsPage());
				_tapCount = 0;
			}
		}

		async void SearchEvents_Tapped(object sender, EventArgs e)
		{
			if (_tapCount < 1)
			{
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
		}

		async void Event_Tapped(object sender, EventArgs e)
		{
			if (_tapCount < 1)
			{
				_tapCount = 1;
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					_tapCount = 0;
					return;
				}
				getEventViewModel.IsLoading = true;
				// The button's ClassId carries the event id as text; an empty ClassId only clears
				// the loading flag.
				var btn = (Button) sender;
				if (!string.IsNullOrEmpty(btn.ClassId))
				{
					await Navigation.PushModalAsync(new EventDetailPage(Convert.ToInt32(btn.ClassId)));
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

		/// <summary>
		/// Not gated by _tapCount. Each event tab resets paging and starts GetEventsList before
		/// tabSelected is updated, so the headers are set while the first request is still
		/// awaiting.
		/// </summary>
		async void ListTypeTapped(object sender, EventArgs e)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				return;
			}

			listEvents.IsVisible = true;
			listgroups.IsVisible = false;

			var tappedTab = sender as ExtendedStackLayout;
			if (tappedTab != null)
				switch (tappedTab.EventListType)
				{
					case EventListType.RecommendedEvents:
						// The highlight is redrawn only when the tapped tab differs from the
						// current one; the free-time and default branches leave the highlight as
						// it is.
						if (tappedTab.EventListType != CurrentEventListType) TabPageGesture(tab1, lblRecommendedEvents, RecommendedEventsBox);
						pageNo = 1;
						eventsUrl = App.ServerUrl + "/api/recommendedevents/?page=";
						isLastValueEmty = false;
						eventLists.Clear();
						GetEventsList();
						tabSelected = "recommended";
						CurrentEventListType = tappedTab.EventListType;
						SetHeadersAndMessages();
						break;
					case EventListType.FreeTimeEvents:
						pageNo = 1;
						eventsUrl = App.ServerUrl + "/api/freetimeevents/?page=";
						isLastValueEmty = false;
						eventLists.Clear();
						GetEventsList();
						tabSelected = "freeTime";
						CurrentEventListType = tappedTab.EventListType;
						SetHeadersAndMessages();
						break;
					case EventListType.SimilarInterestGroups:
						if (tappedTab.EventListType != CurrentEventListType) TabPageGesture(tab1, lblSimilarInterestEvents, SimilarInterestGroupsEventsBox);
						// Groups page through profileViewModel, not pageNo and eventsUrl, so the
						// event paging state is left as it was.
						tabSelected = "similarInterest";
						stackListing.IsVisible = true;
						stackMessage.IsVisible = false;
						CurrentEventListType = tappedTab.EventListType;
						getEventViewModel.profileViewModel.groupsMenuType = GroupsMenu.SimilarGroups;

						getEventViewModel.profileViewModel.tempGroupList.Clear();
						getEventViewModel.profileViewModel.GroupsList.Clear();
						getEventViewModel.profileViewModel.pageNoGroup = 1;
						getEventViewModel.profileViewModel.TapCount = 0;
						// GetGroupsList returns at once while _tapCount is 1, so the gate is
						// cleared here to make sure the first group page is requested.
						_tapCount = 0;
						GetGroupsList();

						listEvents.IsVisible = false;
						listgroups.IsVisible = true;
						SetHeadersAndMessages();
						break;
					// Handles every other EventListType, including the all-events tab.
					default:
						pageNo = 1;
						eventsUrl = App.ServerUrl + "/api/allevents/?page=";
						isLastValueEmty = false;
						eventLists.Clear();
						GetEventsList();
						tabSelected = "allEvents";
						CurrentEventListType = tappedTab.EventListType;
						SetHeadersAndMessages();
						break;
				}
		}

		/// <summary>
		/// Deletes nothing itself: it stores the group id from the button's ClassId and a page type
		/// chosen from the current groups menu on profileViewModel, then makes the delete option
		/// visible.
		/// </summary>
		void DeleteGroup_Tapped(object sender, System.EventArgs e)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				return;
			}
			else
			{
				var btn = (Button)sender;
				getEventViewModel.profileViewModel.DeleteDialogText = "Are you sure you want to remove this group?";
				getEventViewModel.profileViewModel.TappedGroupId = Convert.ToInt32(btn.ClassId);
				if (getEventViewModel.profileViewModel.groupsMenuType == GroupsMenu.SimilarGroups)
				{
					getEventViewModel.profileViewModel.pageTypeUser = "SimilarGroup";
				}
				else
				{
					getEventViewModel.profileViewModel.pageTypeUser = "AllGroup";
				}
				getEventViewModel.profileViewModel.IsDeleteOptionVisible = true;
			}
		}

		async void GroupList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				return;
			}
			else
			{
				// TappedGroupId is set before GroupDetailPage is pushed, because that page takes
				// no group argument; clearing SelectedItem removes the row highlight.
				var grpObj = (Groups)e.Item;
				getEventViewModel.profileViewModel.TappedGroupId = grpObj.GroupId;
				listgroups.SelectedItem = null;
				await Navigation.PushModalAsync(new GroupDetailPage());
			}
		}

		/// <summary>
		/// Hides the banner while scrolling down and shows it near the top. With minItem 4, row 5
		/// appearing after row 4 hides it, and row 1 appearing shows it. An item missing from
		/// eventLists gives index -1, which counts as near the top.
		/// </summary>
		void ListEvents_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			try
			{
				minItem = 4;
				// On iOS the threshold is 15 rather than 4 while _isFirstAppear is still true.
				if (Device.OS == TargetPlatform.iOS && _isFirstAppear)
				{
					minItem = 15;
				}

				var currentItemIdx = eventLists.IndexOf((EventListing)e.Item);

				if (currentItemIdx > minItem && currentItemIdx > _lastItemAppearedIdx)
				{
					stackBanner.FadeTo(0, 1000);
					stackBanner.IsVisible = false;
				}
				else if (currentItemIdx < 2)
				{
					stackBanner.IsVisible = true;
					stackBanner.FadeTo(1, 1000);
				}
				_lastItemAppearedIdx = eventLists.IndexOf((EventListing)e.Item);
			}
			catch (Exception ex)
			{
				// Any exception, such as an appeared item that is not an EventListing, replaces
				// the app's main page with StartPage inside a NavigationPage.
				Application.Current.MainPage = new NavigationPage(new StartPage());
			}
		}

		/// <summary>
		/// Also serves as the group list's LoadMoreCommand, so a load-more is dropped while another
		/// group fetch or gated navigation holds _tapCount.
		/// </summary>
		public async void GetGroupsList()
		{
			if (_tapCount >= 1)
			{
				return;
			}
			_tapCount = 1;
			getEventViewModel.IsLoading = true;
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					_tapCount = 0;
				}
				else
				{
					// The success flag from GetProfileGroupsListData is handed to SetGroupList
					// together with the current GroupsList, which applies the result.
					var isSuccess = await getEventViewModel.profileViewModel.GetProfileGroupsListData();
					getEventViewModel.profileViewModel.SetGroupList(isSuccess, getEventViewModel.profileViewModel.GroupsList);
					_tapCount = 0;
				}
				getEventViewModel.IsLoading = false;
			}
			catch (Exception ex)
			{
				getEventViewModel.IsLoading = false;
				_tapCount = 0;
				await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}
		}

		/// <summary>
		/// Has four outcomes: a first page that succeeds, a later page that succeeds, a first page
		/// that fails (which shows the message panel), and a later page that fails (which marks the
		/// end of the list). Once the end is marked, the method only reassigns ItemsSource.
		/// </summary>
		async void GetEventsList()
		{
			try
			{
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
				}
				else if (!isLastValueEmty)
				{
					getEventViewModel.IsLoading = true;
					var requestedUrl = eventsUrl;
					var requestedPage = pageNo;
					var isSuccess = await getEventViewModel.GetEvents(eventsUrl, pageNo);
					// A tab switch, or another load of the same page that finished first, has moved
					// eventsUrl or pageNo on meanwhile: this reply is stale and adds nothing.
					if (requestedUrl != eventsUrl || requestedPage != pageNo)
						return;
					// On the first page, an empty image becomes the bundled default; later pages
					// pass the image straight to PageHelper.GetEventImage.
					if (isSuccess && pageNo < 2)
					{
						stackListing.IsVisible = true;
						stackMessage.IsVisible = false;
						var count = 0;
						foreach (var eventListing in getEventViewModel.EventsList)
						{
							if (!string.IsNullOrEmpty(eventListing.start_date) && !string.IsNullOrEmpty(eventListing.start_time))
							{
								// start_date and start_time are joined and parsed. ToLocalTime
								// treats a parsed value of unspecified kind as UTC. The result is
								// shown as uppercased day and month abbreviations with the day
								// number, followed by a 12-hour time such as "7:30 PM".
								var datetime = DateTime.Parse(eventListing.start_date + " " + eventListing.start_time);
								var _eventDate = datetime.ToLocalTime();
								eventListing.dateTimeInfo = _eventDate.ToString("ddd, MMM dd").ToUpper() + ", " + _eventDate.ToString("h:mm tt");
							}

							eventListing.image = string.IsNullOrEmpty(eventListing.image) ? "eventDefaultImage.png" : PageHelper.GetEventImage(eventListing.image);

							// count restarts at 0 for each page, so colours cycle #1485e6,
							// #192249, #59c4f3 over rows 0, 1, 2, then repeat from row 3, no
							// matter how many rows earlier pages added.
							switch (count)
							{
								case 1:
									eventListing.bgColor = "#192249";
									count++;
									break;
								case 2:
									eventListing.bgColor = "#59c4f3";
									count++;
									break;
								default:
									count = 0;
									eventListing.bgColor = "#1485e6";
									count++;
									break;
							}


							eventLists.Add(eventListing);
						}
						listEvents.ItemsSource = eventLists;
						// The page number advances only after a successful page, so a failed first
						// page is requested again on the next load.
						pageNo = pageNo + 1;
						isLastValueEmty = false;
					}
					else if (isSuccess)
					{
						stackListing.IsVisible = true;
						stackMessage.IsVisible = false;
						var count = 0;
						foreach (var eventListing in getEventViewModel.EventsList)
						{
							if (!string.IsNullOrEmpty(eventListing.start_date) && !string.IsNullOrEmpty(eventListing.start_time))
							{
								var datetime = DateTime.Parse(eventListing.start_date + " " + eventListing.start_time);
								var _eventDate = datetime.ToLocalTime();
								eventListing.dateTimeInfo = _eventDate.ToString("ddd, MMM dd").ToUpper() + ", " + _eventDate.ToString("h:mm tt");
							}

							eventListing.image = PageHelper.GetEventImage(eventListing.image);

							switch (count)
							{
								case 1:
									eventListing.bgColor = "#192249";
									count++;
									break;
								case 2:
									eventListing.bgColor = "#59c4f3";
									count++;
									break;
								default:
									count = 0;
									eventListing.bgColor = "#1485e6";
									count++;
									break;
							}

							eventLists.Add(eventListing);
						}
						listEvents.ItemsSource = eventLists;
						pageNo = pageNo + 1;
						isLastValueEmty = false;
					}
					else if (!isSuccess && pageNo < 2)
					{
						stackListing.IsVisible = false;
						stackMessage.IsVisible = true;
					}
					else
					{
						listEvents.ItemsSource = eventLists;
						isLastValueEmty = true;
					}
					getEventViewModel.IsLoading = false;
				}
				else
				{
					listEvents.ItemsSource = eventLists;
				}
			}
			catch (Exception ex)
			{
				// Any exception while fetching or formatting clears the loading flag and alerts;
				// pageNo and isLastValueEmty keep their values, so the same page can be retried.
				getEventViewModel.IsLoading = false;
				await App.Instance.Alert("Oops, too many users trying to connect, Please try again", "Message", "OK");
			}
		}

		/// <summary>
		/// Fills the banner and empty-state labels for tabSelected, and clears _isFirstAppear.
		/// </summary>
		void SetHeadersAndMessages()
		{
			_isFirstAppear = false;
			switch (tabSelected)
			{
				case "recommended":
					lblNoEventMessage1.Text = "Currently we do not have any";
					lblNoEventMessage2.Text = "recommended events for the selected";
					lblNoEventMessage3.Text = "interests in your location";
					lblHeading1.IsVisible = false;
					btnFreeTime.IsVisible = false;
					stackBanner.Padding = new Thickness(10, 25, 10, 25);
					lblHeading2.Text = "Discover Events";
					lblSubHeading1.Text = "Events scheduled by";
					lblSubHeading2.Text = "people with similar interest";
					break;
				case "freeTime":
					btnFreeTime.IsVisible = true;
					lblHeading2.Text = "Free Time Events";
					stackBanner.Padding = new Thickness(10, 15, 10, 15);
					// App.IsSetFreeTime chooses between a summary of the saved free time and a
					// prompt to set one.
					if (App.IsSetFreeTime)
					{
						lblNoEventMessage1.Text = "No Free time events based on the input";
						lblNoEventMessage2.Text = "parameters. Please change your input";
						lblNoEventMessage3.Text = " parameters to view Free Time events";

						// The start time is only formatted when a start date exists, and likewise
						// for the end. The sub-heading reads "start-end, START-END" with times
						// like "9:00 AM-5:00 PM", and stays empty unless both the start date and
						// start time are present.
						var startDisplay = (string.IsNullOrEmpty(SessionManager.UserFreeTime.start_date))
							? string.Empty
							: DateTime.Parse(SessionManager.UserFreeTime.start_date).ToString("MMM d");
						var endDisplay = (!string.IsNullOrEmpty(SessionManager.UserFreeTime.end_date))
							? DateTime.Parse(SessionManager.UserFreeTime.end_date).ToString("MMM d")
							: string.Empty;

						var startTimeDisplay = !string.IsNullOrEmpty(startDisplay)
							? (!string.IsNullOrEmpty(SessionManager.UserFreeTime.start_time))
								? DateTime.Parse(SessionManager.UserFreeTime.start_date + " " + SessionManager.UserFreeTime.start_time).ToString("h:mm tt")
								: string.Empty
							: string.Empty;
						var endTimeDisplay = !string.IsNullOrEmpty(endDisplay)
							? (!string.IsNullOrEmpty(SessionManager.UserFreeTime.end_time))
								? DateTime.Parse(SessionManager.UserFreeTime.end_date + " " + SessionManager.UserFreeTime.end_time).ToString("h:mm tt")
								: string.Empty
							: string.Empty;

						lblSubHeading1.Text = !string.IsNullOrEmpty(startDisplay) && !string.IsNullOrEmpty(startTimeDisplay)
							? startDisplay + "-" + endDisplay + ", " +
							  startTimeDisplay.ToUpperInvariant() + "-" +
							  endTimeDisplay.ToUpperInvariant()
							: string.Empty;

						// Titles are joined as "A, B, ", then Trim drops the final space and
						// Remove drops the final comma, giving "A, B"; with no activities the text
						// stays empty.
						string activityString = string.Empty;
						foreach (UserFreeTimeActivity activity in SessionManager.UserFreeTime.user_free_time_activity)
						{
							activityString = activityString + activity.activity.title + ", ";
						}
						activityString = activityString.Trim();
						activityString = !string.IsNullOrEmpty(activityString) ? activityString.Remove(activityString.Length - 1) : string.Empty;
						lblSubHeading2.Text = activityString;
						btnFreeTime.Text = "Change Free Time";
					}
					else
					{
						lblNoEventMessage1.Text = "You don't have any Free Time";
						lblNoEventMessage2.Text = "events yet. Set your Free Time to";
						lblNoEventMessage3.Text = "view Free Time events";
						lblSubHeading1.Text = "Set your free time- to see";
						lblSubHeading2.Text = "events that occur when you are free";
						btnFreeTime.Text = "Set Free Time";
					}
					break;
				// Leaves the empty-state labels untouched, because this tab shows the group list
				// rather than the message panel.
				case "similarInterest":
					lblHeading1.IsVisible = true;
					btnFreeTime.IsVisible = false;
					stackBanner.Padding = new Thickness(10, 25, 10, 25);
					lblHeading1.Text = "Discover";
					lblHeading2.Text = "People With Similar Interests";
					lblSubHeading1.Text = "Making healthy human connections-";
					lblSubHeading2.Text = "meet people with similar interests";
					break;
				default:
					btnFreeTime.IsVisible = false;
					stackBanner.Padding = new Thickness(10, 15, 10, 15);
					lblHeading2.Text = "All Events";
					lblSubHeading1.Text = "Explore additional";
					lblSubHeading2.Text = "interests- make additional connections";
					lblNoEventMessage1.Text = string.Empty;
					lblNoEventMessage2.Text = "Looks like there are no events yet";
					lblNoEventMessage3.Text = string.Empty;
					break;
			}
		}

		/// <summary>
		/// Resets both tab labels to grey and both underline boxes to transparent, then highlights
		/// the given label and box in blue, so exactly one tab looks selected.
		/// </summary>
		void TabPageGesture(ContentView tab, Label lbl, BoxView eventsBox)
		{
			lblRecommendedEvents.TextColor = Color.FromHex("#56596b");
			lblSimilarInterestEvents.TextColor = Color.FromHex("#56596b");
			lbl.TextColor = Color.FromHex("#1485e6");

			RecommendedEventsBox.BackgroundColor = Color.Transparent;
			SimilarInterestGroupsEventsBox.BackgroundColor = Color.Transparent;
			eventsBox.BackgroundColor = Color.FromHex("#1485e6");
		}

		/// <summary>
		/// Opens SelectEventDatePage under the same tap gate and offline check as the other
		/// navigation handlers.
		/// </summary>
		async void SetFreeTime_Clicked(object sender, EventArgs e)
		{
			if (_tapCount < 1)
			{
				_tapCount = 1;
				if (!CrossConnectivity.Current.IsConnected)
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
					_tapCount = 0;
					return;
				}

				await Navigation.PushModalAsync(new SelectEventDatePage());
				_tapCount = 0;
			}
		}
	}
}
