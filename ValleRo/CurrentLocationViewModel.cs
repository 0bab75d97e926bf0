/*
 * Once constructed, the view model asks for location permission if it does not already have it. It
 * then reads the device position with a one-second timeout and reverse-geocodes it through
 * PlacesService. The result is published as "city country" in Location, which raises a change
 * notification for bindings. A denied permission, disabled GPS or any exception thrown inside the
 * chain ends in an alert, and Location stays unset.
 */
using Plugin.Geolocator;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace ValleRo
{
    public class CurrentLocationViewModel: BaseViewModel
    {
        string location;
        public string Location
        {
            set
            {
                location = value;
                // Raises the notification under the literal name, so bindings refresh when the
                // geocode result is assigned later.
                OnPropertyChanged("Location");
            }
            get { return location; }
        }

        public CurrentLocationViewModel()
        {
            // Starts the permission and lookup chain without awaiting it, so the constructor
            // returns before Location has a value.
            CheckPermissions();
        }

        private async void CheckPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                // The user is only asked when permission is not already granted; a granted status
                // goes straight to the position lookup.
                if (status != PermissionStatus.Granted)
                {
                    if (App.Instance != null)
                    {
                        // The rationale alert appears only when App.Instance exists and the
                        // platform asks for a rationale; the request below runs either way.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            await App.Instance.Alert("Need location", "Gunna need that location", "OK");
                        }
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // Replaces status with the user's answer, so the branch below acts on the
                    // result of the request.
                    status = results[Permission.Location];
                }

                if (status == PermissionStatus.Granted)
                {
                    if (CrossGeolocator.Current.IsGeolocationEnabled)
                    {
                        var geolocator = CrossGeolocator.Current;
                        if (geolocator != null)
                        {
                            var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000));
                            await GetCurrentLocationResult(position.Latitude, position.Longitude);
                        }
                    }
                    else
                    {
                        App.Instance.Alert("Can not access Turn your GPS on.", "Alert", "OK");
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Reached for any non-granted status other than Unknown; Unknown ends
                    // silently.
                    App.Instance.Alert("Turn your location on.", "Location Denied", "OK");
                }
            }
            catch(Exception)
            {
                App.Instance.Alert("Turn your location on.", "Location Denied", "OK");
            }
        }

        private async Task GetCurrentLocationResult(double lat,double lng)
        {
            // InvariantCulture keeps a dot as the decimal separator, so 45.5 is sent as "45.5" and
            // not "45,5" on devices with a comma locale.
            var locationResponse = await new PlacesService().GoogleGeocodeDataAsync(lat.ToString(CultureInfo.InvariantCulture), lng.ToString(CultureInfo.InvariantCulture));

            string country = string.Empty;
            string city = string.Empty;

            // With no results, both parts stay empty and Location becomes a single space.
            if (locationResponse.results.ToList().Count > 0)
            {
                var resultsData = locationResponse.results.FirstOrDefault();

                // Only the first entry of each component's types is compared, and the first
                // component typed "country" supplies the name.
                if (resultsData.address_components.Where(p => p.types[0].Equals("country")).Select(p => p.long_name).Any())
                {
                    country = resultsData.address_components.Where(p => p.types[0].Equals("country")).Select(p => p.long_name).ToList()[0];
                }

                // The first component whose first type is "locality" gives the city, or an empty
                // string if none matches.
                city = resultsData.address_components.Where(c => c.types[0].Equals("locality")).Select(c => c.long_name).FirstOrDefault() ?? string.Empty;
            }

            // For example, city "Lyon" and country "France" give "Lyon France"; a missing city
            // gives " France".
            Location = city + " " + country;
        }
    }
}
