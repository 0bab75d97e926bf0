using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// Google Places autocomplete reply.
    /// </summary>
    public class PlacesWrapper
    {
        public List<Prediction> predictions { get; set; }

        public class Prediction
        {
            public string description { get; set; }
            public string place_id { get; set; }
            public List<Term> terms { get; set; }
        }

        public class Term
        {
            public string value { get; set; }
        }
    }

    /// <summary>
    /// Google Place Details reply.
    /// </summary>
    public class PlaceDetailWrapper
    {
    }

    /// <summary>
    /// Google reverse-geocode reply; callers read results[0].address_components.
    /// </summary>
    public class GeocodeDetailWrapper
    {
        public List<Result> results { get; set; }

        public class Result
        {
            public List<AddressComponent> address_components { get; set; }
        }

        public class AddressComponent
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public List<string> types { get; set; }
        }
    }

    /// <summary>
    /// Element type of SearchLocationViewModel.SearchResult, which nothing fills.
    /// </summary>
    public class GoogleSearchResult
    {
    }

    /// <summary>
    /// One suggestion row of the location search.
    /// </summary>
    public class SearchResultModel
    {
        public string Name { get; set; }
        public string Vicinity { get; set; }
        public string place_id { get; set; }
    }
}
