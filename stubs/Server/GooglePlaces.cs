// Stand-in for Google Places (autocomplete, details) and the Geocoding API (maps.googleapis.com), over the
// cities and venues in Data/places.json. Same paths and reply shapes as Google's JSON web services; any
// key is accepted. types=(cities) limits autocomplete to cities, types=establishment to venues.
using System.Text.Json;

namespace ValleRo.Server;

public static class GooglePlaces
{
    sealed record City(string place_id, string name, string description, string state, string state_short,
        string country, string country_short, double lat, double lng);

    sealed record Venue(string place_id, string name, string city, double lat, double lng);

    sealed record Data(List<City> cities, List<Venue> venues);

    /// <summary>One place: a city, or a venue with its city.</summary>
    sealed record Place(string Id, string Name, string Description, City City, double Lat, double Lng, bool IsVenue);

    public static void Map(WebApplication app, string dataFile)
    {
        var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile))!;
        var cityById = data.cities.ToDictionary(c => c.place_id);
        var places = data.cities.Select(c => new Place(c.place_id, c.name, c.description, c, c.lat, c.lng, false))
            .Concat(data.venues.Select(v => new Place(v.place_id, v.name, v.name + ", " + cityById[v.city].description, cityById[v.city], v.lat, v.lng, true)))
            .ToList();

        app.MapGet("/maps/api/place/autocomplete/json", (HttpRequest q) =>
        {
            if (Denied(q) is IResult denied) return denied;
            var input = q.Query["input"].ToString().Trim();
            if (input.Length == 0) return Json.Result(new { predictions = Array.Empty<object>(), status = "INVALID_REQUEST" });
            var types = q.Query["types"].ToString();
            var found = places.Where(p => types == "(cities)" ? !p.IsVenue : types == "establishment" ? p.IsVenue : true)
                .Where(p => p.Description.Contains(input, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Description.StartsWith(input, StringComparison.OrdinalIgnoreCase) ? 0 : 1).Take(5)
                .Select(p => new
                {
                    description = p.Description, place_id = p.Id, reference = p.Id,
                    matched_substrings = new[] { new { length = input.Length, offset = p.Description.IndexOf(input, StringComparison.OrdinalIgnoreCase) } },
                    terms = Terms(p.Description),
                    types = p.IsVenue ? new[] { "point_of_interest", "establishment" } : new[] { "locality", "political", "geocode" }
                }).ToList();
            return Json.Result(new { predictions = found, status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
        });

        app.MapGet("/maps/api/place/details/json", (HttpRequest q) =>
        {
            if (Denied(q) is IResult denied) return denied;
            var id = q.Query["placeid"].ToString();
            if (id.Length == 0) id = q.Query["place_id"].ToString();
            var p = places.FirstOrDefault(x => x.Id == id);
            return p == null
                ? Json.Result(new { html_attributions = Array.Empty<object>(), status = id.Length == 0 ? "INVALID_REQUEST" : "NOT_FOUND" })
                : Json.Result(new { html_attributions = Array.Empty<object>(), result = Result(p), status = "OK" });
        });

        // latlng: the nearest city within 150 km; address: cities whose description holds it.
        app.MapGet("/maps/api/geocode/json", (HttpRequest q) =>
        {
            if (Denied(q) is IResult denied) return denied;
            var cities = places.Where(p => !p.IsVenue);
            List<Place> found;
            var latlng = q.Query["latlng"].ToString().Split(',');
            if (latlng.Length == 2 && double.TryParse(latlng[0], System.Globalization.CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(latlng[1], System.Globalization.CultureInfo.InvariantCulture, out var lng))
                found = cities.Select(p => (p, km: Km(lat, lng, p.Lat, p.Lng))).Where(x => x.km < 150).OrderBy(x => x.km).Select(x => x.p).Take(1).ToList();
            else if (q.Query["address"].ToString().Trim() is var address && address.Length > 0)
                found = cities.Where(p => p.Description.Contains(address, StringComparison.OrdinalIgnoreCase)).ToList();
            else
                return Json.Result(new { results = Array.Empty<object>(), status = "INVALID_REQUEST" });
            return Json.Result(new { results = found.Select(Result).ToList(), status = found.Count > 0 ? "OK" : "ZERO_RESULTS" });
        });
    }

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

    static object Result(Place p)
    {
        var c = p.City;
        var components = new List<object>
        {
            new { long_name = c.name, short_name = c.name, types = new[] { "locality", "political" } },
            new { long_name = c.state, short_name = c.state_short, types = new[] { "administrative_area_level_1", "political" } },
            new { long_name = c.country, short_name = c.country_short, types = new[] { "country", "political" } }
        };
        if (p.IsVenue)
            components.Insert(0, new { long_name = p.Name, short_name = p.Name, types = new[] { "point_of_interest", "establishment" } });
        return new
        {
            place_id = p.Id, name = p.Name, formatted_address = p.Description, vicinity = c.name,
            address_components = components,
            geometry = new { location = new { lat = p.Lat, lng = p.Lng } },
            types = p.IsVenue ? new[] { "point_of_interest", "establishment" } : new[] { "locality", "political" }
        };
    }

    static double Km(double lat1, double lng1, double lat2, double lng2)
    {
        double Rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Sqrt(a));
    }
}
