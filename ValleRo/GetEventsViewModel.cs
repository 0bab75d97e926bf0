/*
 * Loads paged event listings and search results into a bindable list, keeps a notification icon up
 * to date, and signs the user out. Both loaders call the user service and replace EventsList when
 * data comes back. They return false on empty, failed or throwing calls, and start UserSignOut
 * when the response status is 401. The icon comes first from the NewNotification setting, then
 * from comparing the server's notification count with the count stored on the previous check.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Plugin.Connectivity;
using Newtonsoft.Json;
using NSServiceManager;
using Xamarin.Forms;
using IO.Swagger.Model;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Threading.Tasks;
using IO.Swagger.Api;
using System.Linq;

namespace ValleRo
{
	public class GetEventsViewModel : BaseViewModel
	{
		readonly IUserService userService;
		/// <summary>
		/// Backing list for EventsList; null until the first successful load.
		/// </summary>
		private List<EventListing> _eventsList;
		readonly UserApi usersApi;
		private string notificationImage;

		public List<EventListing> EventsList
		{
			get
			{
				return _eventsList;
			}
			set
			{
				// Each load replaces the whole list rather than appending, and the change
				// notification that follows lets bound views show the new page.
				_eventsList = value;
				OnPropertyChanged("EventsList");
			}
		}
		public string NotificationImage
		{
			get
			{
				return notificationImage;
			}
			set
			{
				notificationImage = value;
				OnPropertyChanged("NotificationImage");
			}
		}
		public ProfileViewModel profileViewModel { get; set; }

		public GetEventsViewModel()
		{
			userService = new UserService();
			profileViewModel = ServiceContainer.Resolve<ProfileViewModel>();
			usersApi = new UserApi();
			// Set before CheckAndSetNotificationCount so the icon has a default that the check may
			// then switch to the active image.
			NotificationImage = "notification.png";
			CheckAndSetNotificationCount();
		}

		public async void UserSignOut()
		{
			// With no connection the user is only alerted, and session data stays as it is.
			if ((CrossConnectivity.Current.IsConnected))
			{
				try
				{
					if (!string.IsNullOrEmpty(SessionManager.AccessToken))
					{
						IsLoading = true;
						// Local session state is cleared only after the sign-out call returns; if
						// it throws, the catch resets IsLoading and the user stays on the current
						// page.
						await userService.SignOutService(App.ServerUrl + "/api/signout/");
						Settings.AppSettings.AddOrUpdateValue("CustomUserAccessToken", string.Empty);
						SessionManager.UserFreeTime = null;
						SessionManager.UserId = 0;
						SessionManager.UserName = string.Empty;
						// Replacing MainPage with a new NavigationPage drops the existing
						// navigation stack.
						Application.Current.MainPage = new NavigationPage(new StartPage());
						IsLoading = false;
					}
				}
				catch(Exception ex)
				{
					IsLoading = false;
				}
			}
			else
			{
				await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
			}
		}

		public async Task<bool> GetEvents(string eventsUrl,int pageNo)
		{
			try
			{
				// The page number is appended directly to eventsUrl, so eventsUrl must end where
				// the page value belongs, e.g. "...?page=" plus 3.
				var eventResponse = await userService.GetEventListing(String.Concat(eventsUrl, pageNo));
				if (eventResponse != null && eventResponse.ResponseObject.Data.Count > 0)
				{
					EventsList = eventResponse.ResponseObject.Data;
					return true;
				}
				else
				{
					if (eventResponse != null && eventResponse.Success && eventResponse.ResponseObject.StatusCode == 401)
					{
						// Not awaited, so false is returned while sign-out continues in the
						// background.
						UserSignOut();
					}
					return false;
				}
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		public async Task<bool> GetSearchEvents(int pageNo,string searchData)
		{
			try
			{
				// For page 2 and search term jazz this gives ServerUrl +
				// "/api/searchevent/?page=2&search_term=jazz".
				var searchUrl = string.Concat(App.ServerUrl + "/api/searchevent/?page=", pageNo, "&search_term=", searchData);
				var eventResponse = await userService.SearchEvents(searchUrl);
				if (eventResponse != null && eventResponse.ResponseObject.Data.Count > 0)
				{
					EventsList = eventResponse.ResponseObject.Data;
					return true;
				}
				else
				{
					if (eventResponse != null && eventResponse.ResponseObject != null && eventResponse.ResponseObject.StatusCode == 401)
					{
						// Not awaited, as in GetEvents.
						UserSignOut();
					}
					return false;
				}
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		public async void CheckAndSetNotificationCount()
		{
			try
			{
				// The active icon is used only when the stored flag is exactly the string "True";
				// a missing or any other value gives the plain icon.
				NotificationImage = (Settings.AppSettings.GetValueOrDefault("NewNotification", string.Empty) != string.Empty &&
					Settings.AppSettings.GetValueOrDefault("NewNotification", string.Empty) == "True") ? "notificationsActive.png" : "notification.png";
				// Started without awaiting, so the server check may change NotificationImage after
				// this method returns.
				GetNotifications();
			}
			catch(Exception ex)
			{
				await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}
		}
		public async void GetNotifications()
		{	
			try
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					if (!string.IsNullOrEmpty(SessionManager.AccessToken))
					{
						// iOS uses the default handler and other platforms use ModernHttpClient's
						// native handler.
						var _Client = Device.OS == TargetPlatform.iOS ? new HttpClient(): new HttpClient(new ModernHttpClient.NativeMessageHandler());
						// Responses over 256000 bytes raise an exception, which the empty catch
						// below absorbs.
						_Client.MaxResponseContentBufferSize = 256000;
						var uri = new Uri(string.Format("{0}{1}", App.ServerUrl, "/api/notification-count/"));
						_Client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
																  "Bearer", SessionManager.AccessToken);
						var response = await _Client.GetAsync(uri);
						if (response != null)
						{
							if (response.IsSuccessStatusCode)
							{
								var content = await response.Content.ReadAsStringAsync();
								var responseValue = JsonConvert.DeserializeObject<NotificationCountResponse>(content);
								if (responseValue != null && responseValue.response != null)
								{
									var previousCount = Settings.AppSettings.GetValueOrDefault("NotificationCount", string.Empty);
									// For example, stored "3" and server count 5 switches to the
									// active icon; stored "5" leaves the icon as already set.
									if (!string.IsNullOrEmpty(previousCount) && previousCount != Convert.ToString(responseValue.response.notification_count))
									{
										NotificationImage = "notificationsActive.png";
									}
									// Written on every successful check so the next call compares
									// against it; on the first run nothing is stored yet, so the
									// count is only recorded.
									Settings.AppSettings.AddOrUpdateValue("NotificationCount", Convert.ToString(responseValue.response.notification_count));
								}
							}
						}
					}
				}
				else
				{
					await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");

				}
			}
			catch(Exception ex)
			{

			}
			
		}
	}
}
