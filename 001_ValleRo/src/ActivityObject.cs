namespace ValleRo
{
    /// <summary>
    /// A user's interest (Activities.activity in the user detail and search replies).
    /// </summary>
    public class ActivityObject
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public bool is_active { get; set; }
    }
}
