using Newtonsoft.Json;

namespace ValleRo
{
    /// <summary>
    /// One event card in the paged lists (allevents, freetimeevents, recommendedevents,
    /// searchevent). start_date/start_time are UTC strings; the lower fields are set by the client.
    /// </summary>
    public class EventListing
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public string start_date { get; set; }
        public string start_time { get; set; }
        public string event_location { get; set; }

        [JsonIgnore]
        public string dateTimeInfo { get; set; }
        [JsonIgnore]
        public string bgColor { get; set; }
        [JsonIgnore]
        public bool IsCrossVisible { get; set; }
    }
}
