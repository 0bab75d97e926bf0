// Stand-in for Google Places autocomplete (the app asks for types=(cities)) and reverse geocoding
// (maps.googleapis.com), over the cities in Data/places.json. Same paths and reply shapes as Google's JSON
// web services; any key is accepted.
using System.Text.Json;

namespace ValleRo.Server;

public static class GooglePlaces
{
    sealed record City(string place_id, string name, string description, string state, string state_short,
        string country, string country_short, double lat, double lng);

    sealed record Data(List<City> cities);

    public static void Map(WebApplication app, string dataFile)
    {
        var cities = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile))!.cities;

        app.MapGet("/maps/api/place/autocomplete/json", (HttpRequest q) =>
        {
            if (Denied(q) is IResult denied) return denied;
            var input = q.Query["input"].ToString().Trim();
            if (input.Length == 0) return Json.Result(new { predictions = Array.Empty<object>(), status = "INVALID_REQUEST" });
            // Only the input and key parameters are read: the city list is matched by plain
            // substring, so the types, language and location-bias parameters that Google's
            // autocomplete applies make no difference here.
            var found = cities.Where(c => c.description.Contains(input, StringComparison.OrdinalIgnoreCase))
                .OrderBy(c => c.description.StartsWith(input, StringComparison.OrdinalIgnoreCase) ? 0 : 1).Take(5)
                .Select(c => new
                {
                    c.description, c.place_id, reference = c.place_id,
                    matched_substrings = new[] { new { length = input.Length, offset = c.description.IndexOf(input, StringComparison.OrdinalIgnoreCase) } },
                    terms = Terms(c.description),
                    types = new[] { "locality", "political", "geocode" }
                }).ToList();
            return Json.Result(new { predictions = found, status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
        });

        // latlng: the nearest city within 150 km.
        app.MapGet("/maps/api/geocode/json", (HttpRequest q) =>
        {
            if (Denied(q) is IResult denied) return denied;
            var latlng = q.Query["latlng"].ToString().Split(',');
            if (latlng.Length != 2 || !double.TryParse(latlng[0], System.Globalization.CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(latlng[1], System.Globalization.CultureInfo.InvariantCulture, out var lng))
                return Json.Result(new { results = Array.Empty<object>(), status = "INVALID_REQUEST" });
            // At most one result, the nearest listed city within 150 km, comes back, while
            // Google's reverse geocoding returns several results for one point, from street
            // address up to country.
            var found = cities.Select(c => (c, km: Km(lat, lng, c.lat, c.lng))).Where(x => x.km < 150).OrderBy(x => x.km).Select(x => x.c).Take(1).ToList();
            return Json.Result(new { results = found.Select(Result).ToList(), status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
        });
    }

    /// <summary>
    /// Any non-empty key passes, while Google also answers REQUEST_DENIED for a key that is invalid
    /// or not enabled for the API.
    /// </summary>
    static IResult? Denied(HttpRequest q) =>
        string.IsNullOrEmpty(q.Query["key"]) ? Json.Result(new { error_message = "You must use an API key.", predictions = Array.Empty<object>(), results = Array.Empty<object>(), status = "REQUEST_DENIED" }) : null;

    static List<object> Terms(string description)
    {
        var terms = new List<object>();
        var offset = 0;
        foreach (var part in description.Split(", "))
        {
            terms.Add(new { offset, value = part });
            offset += part.Length + 2;
        }
        return terms;
    }

    static object Result(City c) => new
    {
        c.place_id, c.name, formatted_address = c.description, vicinity = c.name,
        address_components = new[]
        {
            new { long_name = c.name, short_name = c.name, types = new[] { "locality", "political" } },
            new { long_name = c.state, short_name = c.state_short, types = new[] { "administrative_area_level_1", "political" } },
            new { long_name = c.country, short_name = c.country_short, types = new[] { "country", "political" } }
        },
        geometry = new { location = new { c.lat, c.lng } },
        types = new[] { "locality", "political" }
    };

    static double Km(double lat1, double lng1, double lat2, double lng2)
    {
        double Rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }
}
