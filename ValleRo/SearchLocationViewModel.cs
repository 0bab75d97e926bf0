/*
 * Turns typed text or a GPS fix into a location for the app and saves a chosen location to the
 * server. Text goes through Search to SearchLocation, which asks PlacesManager for predictions
 * once more than two characters are typed and fills Places. CheckPermissions gets location
 * permission and reads one GPS fix. GetCurrentLocationResult then reverse-geocodes that fix into a
 * comma-joined city, state and country, stored in Location and in App.EventLocation or
 * App.UserLocation. UpdateUserLocation posts a location and, on status 200, replaces the main
 * page. Every bound property raises OnPropertyChanged so the page follows IsLoading, IsVisible and
 * the collections.
 */
using System;
using Plugin.Geolocator.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Plugin.Geolocator;
using System.Windows.Input;
using Xamarin.Forms;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using NSServiceManager;

namespace ValleRo
{
	public class SearchLocationViewModel : BaseViewModel
	{
		string location;
		ObservableCollection<GoogleSearchResult> searchresult;
		public ICommand SearchCommand { get; set; }
		ObservableCollection<SearchResultModel> places;
		bool isLocationEnabled;
		bool isPlaceEnabled;
		bool isVisible;
		SearchResultModel searchResultModel;

		/// <summary>
		/// Created in the constructor and used by UpdateUserLocation to post to the server.
		/// </summary>
		readonly IUserService userService;

		public ObservableCollection<GoogleSearchResult> SearchResult
		{
			get { return searchresult; }
			set
			{

				searchresult = value;
				OnPropertyChanged("SearchResult");
			}
		}

		public string Location
		{
			get { return location; }
			set
			{
				location = value;
				OnPropertyChanged("Location");
			}
		}

		public ObservableCollection<SearchResultModel> Places
		{
			get { return places; }
			set
			{
				places = value;
				OnPropertyChanged("Places");
			}
		}

		public bool IsLocationEnabled
		{
			get { return isLocationEnabled; }
			set
			{
				isLocationEnabled = value;
				OnPropertyChanged("IsLocationEnabled");
			}
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				isVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}

		public bool IsPlaceEnabled
		{
			get { return isPlaceEnabled; }
			set
			{
				isPlaceEnabled = value;
				OnPropertyChanged("IsPlaceEnabled");
			}
		}

		public SearchResultModel ResultModel
		{
			get { return searchResultModel; }
			set
			{
				searchResultModel = value;
				OnPropertyChanged("ResultModel");
			}
		}

		public SearchLocationViewModel()
		{
			// Places starts as an empty collection so the bound list has a source before any
			// search runs.
			Places = new ObservableCollection<SearchResultModel>();
			userService = new UserService();
		}

		public void Search(TextChangedEventArgs e)
		{
			// Empty text resets SearchResult to an empty collection and leaves Places as it was.
			if (!string.IsNullOrEmpty(e.NewTextValue))
				SearchLocation(e.NewTextValue);
			else
			{
				SearchResult = new ObservableCollection<GoogleSearchResult>(new List<GoogleSearchResult>());
			}

		}

		/// <summary>
		/// Takes the first geocode result and matches each address component by its first type
		/// only. Country and city use long_name, and state uses short_name. With no results all
		/// three stay empty, so Location becomes ",".
		/// </summary>
		async Task GetCurrentLocationResult(double lat, double lng, bool isEventType)
		{
			// Invariant culture keeps a period as the decimal separator, so 44.43 is never sent as
			// "44,43" under a comma-decimal culture.
			GeocodeDetailWrapper geocodeResult = await new PlacesService().GoogleGeocodeDataAsync
			(lat.ToString(CultureInfo.InvariantCulture), lng.ToString(CultureInfo.InvariantCulture));

			var country = string.Empty;
			var state = string.Empty;
			var city = string.Empty;

			if (geocodeResult.results.ToList().Count > 0)
			{
				var address = geocodeResult.results.FirstOrDefault();

				if (address.address_components.Where(p => p.types[0].Equals("country"))
									.Select(p => p.long_name).Any())
				{
					country = address.address_components.Where(p => p.types[0].Equals("country"))
									.Select(p => p.long_name).ToList()[0];
				}

				if (address.address_components.Where(s => s.types[0].Equals("administrative_area_level_1"))
											.Select(s => s.short_name).Any())
				{

					state = address.address_components.Where(s => s.types[0].Equals("administrative_area_level_1"))
														.Select(s => s.short_name).ToList()[0];
				}
				if (address.address_components.Where(c => c.types[0].Equals("locality")).Select(c => c.long_name).Any())
				{
					city = address.address_components.Where(c => c.types[0].Equals("locality")).Select(c => c.long_name).ToList()[0];
				}

			}
			// For example, city "Cluj-Napoca", state "CJ" and country "Romania" give
			// "Cluj-Napoca,CJ,Romania". Without a state this gives "Cluj-Napoca,Romania", with no
			// spaces, unlike the ", " joins in UpdateUserLocation.
			if (isEventType)
			{
				App.EventLocation = Location = string.IsNullOrEmpty(state) ? city + "," + country
					: city + "," + state + "," + country;
			}
			else
			{
				App.UserLocation = Location = string.IsNullOrEmpty(state) ? city + "," + country
					: city + "," + state + "," + country;
			}

		}

		/// <summary>
		/// Being async void, callers cannot await it. Without an access token nothing is sent and
		/// nothing changes.
		/// </summary>
		public async void UpdateUserLocation(UpdateUserLocation userLocation)
		{
			try
			{
				if (!string.IsNullOrEmpty(SessionManager.AccessToken))
				{

					IsLoading = true;

					ResponseData<ServiceResponse<UpdateUserLocation>> response = await userService.UpdateUserLocation(App.ServerUrl + "/api/updateuser/", userLocation);

					if (response.Success && response.ResponseObject.StatusCode == 200)
					{
						IsLoading = false;
						App.UserLocation = userLocation.city + ", " + userLocation.state + ", " + userLocation.country;
						Application.Current.MainPage = new NavigationPage(new MainPage());
					}
					else if (response.Success && response.ResponseObject.StatusCode == 111)
					{
						await App.Instance.Alert(response.ResponseObject.Message.non_field_errors[0], "Alert", "OK");
					}
					else
					{
						await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
					}

					// Reached after every non-throwing response, including the one that has
					// already swapped the main page.
					IsLoading = false;
				}
			}
			catch (Exception ex)
			{
				// A failed save keeps the page open, as the failure branches above do.
				IsLoading = false;
				await App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}
		}

		public async void SearchLocation(string value)
		{
			// Cleared first so the result list stays hidden when offline or when fewer than three
			// characters are typed.
			IsVisible = false;

			if (!CrossConnectivity.Current.IsConnected)
			{
				IsLoading = false;
				await App.Instance.Alert("There was a problem connecting. Please try again", "Alert", "OK");
			}
			else if (value.Length > 2)
			{
				try
				{
					IsVisible = true;
					PlacesWrapper finalWrapper = await new PlacesManager().GetGooglePlaces(value);
					// Name is the first term plus ", ", and Vicinity is the description after its
					// first comma. For "Paris, France" this gives "Paris, " and " France". With no
					// comma, IndexOf returns -1, so the substring starts at 0 and keeps the whole
					// description.
					var placesResult = finalWrapper.predictions.Select(g =>
					 new SearchResultModel()
					 {
						 Name = g.terms.FirstOrDefault().value + ", ",
						 Vicinity = g.description.Substring(g.description.IndexOf(",", StringComparison.Ordinal) + 1),
						 place_id = g.place_id
					 }
					).ToList();
					// No predictions yields a single placeholder row reading "No Result found"
					// that has no place_id.
					if (placesResult.Count != 0)
						Places = new ObservableCollection<SearchResultModel>(placesResult);
					else
					{
						placesResult.Add(new SearchResultModel { Name = "No Result found" });
						Places = new ObservableCollection<SearchResultModel>(placesResult);
					}

				}
				catch (Exception e)
				{
					App.Instance.Alert("Error", e.Message, "Done");
				}
			}

		}

		/// <summary>
		/// Sets IsLoading for the whole check, then clears it after the try/catch whatever path is
		/// taken. isEventType is passed through to choose which App location the geocoded text
		/// fills.
		/// </summary>
		public async void CheckPermissions(bool isEventType)
		{
			try
			{
				IsLoading = true;

				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

				if (status != PermissionStatus.Granted)
				{
					// The rationale alert is shown only when the platform asks for it and an App
					// instance exists, and it comes before the request dialog.
					if (App.Instance != null)
						if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
						{
							await App.Instance.Alert("Need location to proceed", "Message", "OK");
						}
					var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
					// The status is reread from the request result so the branches below see the
					// user's answer, not the earlier check.
					status = results[Permission.Location];
				}

				if (status == PermissionStatus.Granted)
				{
					if (CrossGeolocator.Current.IsGeolocationEnabled && CrossGeolocator.Current != null)
					{
						// Waits at most 1000 ms for a fix, and a failure or timeout ends in the
						// catch.
						var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000));

						// Awaited, so IsLoading stays on until Location is filled in, and a
						// geocoding exception ends in the catch below.
						await GetCurrentLocationResult(position.Latitude, position.Longitude, isEventType);

					}
					else
						App.Instance.Alert("Cannot access your location. Please turn on your GPS to proceed.", "Alert", "OK");
				}
				else
				{
					// A denied or restricted status asks the user to turn location on. An Unknown
					// status gets a retry message instead.
					if (status != PermissionStatus.Unknown)
						App.Instance.Alert("Turn your location on.", "Message", "OK");
					else
						App.Instance.Alert("Problem with getting your location, please try again.", "Message", "OK");
				}

			}
			catch (Exception ex)
			{
				App.Instance.Alert("Cannot fetch the data now. Please try again after some time", "Alert", "OK");
			}

			IsLoading = false;
		}

	}
}
