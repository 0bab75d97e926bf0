namespace ValleRo
{
    /// <summary>
    /// An event's interest (EventActivity.activity); same fields as InterestActivity.
    /// </summary>
    public class EventActivities
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public bool is_active { get; set; }
        public string image { get; set; }
    }
}
