using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// Google Places autocomplete reply.
    /// </summary>
    public class PlacesWrapper
    {
        public List<Prediction> predictions { get; set; }
        public string status { get; set; }

        public class Prediction
        {
            public string description { get; set; }
            public string place_id { get; set; }
            public List<Term> terms { get; set; }
            public List<string> types { get; set; }
        }

        public class Term
        {
            public int offset { get; set; }
            public string value { get; set; }
        }
    }

    /// <summary>
    /// Google Place Details reply.
    /// </summary>
    public class PlaceDetailWrapper
    {
        public List<object> html_attributions { get; set; }
        public Result result { get; set; }
        public string status { get; set; }

        public class Result
        {
            public string place_id { get; set; }
            public string name { get; set; }
            public string formatted_address { get; set; }
            public string vicinity { get; set; }
            public List<GeocodeDetailWrapper.AddressComponent> address_components { get; set; }
        }
    }

    /// <summary>
    /// Google reverse-geocode reply; callers read results[0].address_components.
    /// </summary>
    public class GeocodeDetailWrapper
    {
        public List<Result> results { get; set; }
        public string status { get; set; }

        public class Result
        {
            public List<AddressComponent> address_components { get; set; }
            public string formatted_address { get; set; }
            public string place_id { get; set; }
            public List<string> types { get; set; }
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
