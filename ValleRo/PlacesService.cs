/*
 * Queries Google Places autocomplete, place details and reverse geocoding, and reads the JSON
 * replies into wrapper classes. Every call goes through Get, which throws on a non-success HTTP
 * status and returns an empty object when the body parses to null. The autocomplete methods then
 * replace a missing predictions list. The geocode method also swallows exceptions. PlacesManager
 * runs the city search through a new service on each call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Google Places autocomplete/details and reverse geocoding over {BaseUrl}/maps/api/....
    /// Lists in the replies are never null.
    /// </summary>
    public class PlacesService : IPlacesService
    {
        public static string BaseUrl = "https://maps.googleapis.com";

        private const string ApiKey = "YOUR_GOOGLE_PLACES_API_KEY";

        private readonly HttpClient client;

        public PlacesService()
        {
            client = Device.OS == TargetPlatform.iOS
                    ? new HttpClient() : new HttpClient(new ModernHttpClient.NativeMessageHandler());
        }

        /// <summary>
        /// Cities matching the keyword. Failures throw; the caller shows them.
        /// </summary>
        public async Task<PlacesWrapper> GetGooglePlaces(string keyword)
        {
            // EscapeDataString stops spaces and '&' in the keyword from breaking the query; for
            // example, "San Jose" becomes San%20Jose. A null keyword throws ArgumentNullException.
            // The types filter limits suggestions to cities.
            var places = await Get<PlacesWrapper>("/maps/api/place/autocomplete/json?input=" + Uri.EscapeDataString(keyword)
                + "&types=(cities)&language=en_US&key=" + ApiKey);
            // A reply without predictions, such as a status-only body, leaves null here. Replacing
            // it lets callers enumerate the list without a check.
            places.predictions = places.predictions ?? new List<PlacesWrapper.Prediction>();
            return places;
        }

        public async Task<PlaceDetailWrapper> GetPlaceDetail(string placeid)
        {
            // PlaceDetailWrapper has no properties, so the reply is fetched but none of its
            // content is kept.
            return await Get<PlaceDetailWrapper>("/maps/api/place/details/json?placeid=" + Uri.EscapeDataString(placeid) + "&key=" + ApiKey);
        }

        /// <summary>
        /// Any place matching the keywords.
        /// </summary>
        public async Task<PlacesWrapper> GetGooglePlacesDataAsync(string keywords)
        {
            // This is the same request as GetGooglePlaces without the types filter, so any kind of
            // place can match.
            var places = await Get<PlacesWrapper>("/maps/api/place/autocomplete/json?input=" + Uri.EscapeDataString(keywords)
                + "&language=en_US&key=" + ApiKey);
            places.predictions = places.predictions ?? new List<PlacesWrapper.Prediction>();
            return places;
        }

        /// <summary>
        /// Never throws: its callers are un-awaited async voids, so a failure gives empty results.
        /// </summary>
        public async Task<GeocodeDetailWrapper> GoogleGeocodeDataAsync(string lat, string lng)
        {
            GeocodeDetailWrapper geocode = null;
            try
            {
                // lat and lng are joined as given, so they must already use '.' as the decimal
                // separator. A comma would split the pair.
                geocode = await Get<GeocodeDetailWrapper>("/maps/api/geocode/json?latlng=" + lat + "," + lng + "&key=" + ApiKey);
            }
            catch (Exception)
            {
            }
            // Whether Get threw, including for a non-success status, or returned, the two
            // coalescing steps give a non-null object whose results list is never null but may be
            // empty.
            geocode = geocode ?? new GeocodeDetailWrapper();
            geocode.results = geocode.results ?? new List<GeocodeDetailWrapper.Result>();
            return geocode;
        }

        private async Task<T> Get<T>(string pathAndQuery) where T : new()
        {
            var response = await client.GetAsync(new Uri(BaseUrl + pathAndQuery));
            // Throws HttpRequestException for any 4xx or 5xx status. Only GoogleGeocodeDataAsync
            // catches it; the other methods pass it on to their callers.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync()) ?? new T();
        }
    }

    /// <summary>
    /// Facade the location search uses.
    /// </summary>
    public class PlacesManager
    {
        public Task<PlacesWrapper> GetGooglePlaces(string keyword)
        {
            // Each search creates a new service and so a new HttpClient.
            return new PlacesService().GetGooglePlaces(keyword);
        }
    }
}
