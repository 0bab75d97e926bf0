/*
 * Declares asynchronous lookups that return place lists by keyword, one place's details by id, and
 * geocode details from latitude and longitude strings.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NSServiceManager;
namespace ValleRo
{
    public interface IPlacesService
    {
        Task<PlacesWrapper> GetGooglePlaces(string keyword);

        Task<PlaceDetailWrapper> GetPlaceDetail(string placeid);
        Task<PlacesWrapper> GetGooglePlacesDataAsync(string keywords);
        Task<GeocodeDetailWrapper> GoogleGeocodeDataAsync(string lat, string lng);
    }
}
