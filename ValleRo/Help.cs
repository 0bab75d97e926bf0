namespace ValleRo
{
    /// <summary>
    /// One interest chip of a user's profile (ProfileViewModel.activitiesMenus).
    /// </summary>
    public class Help
    {
        public int Id { get; set; }
        public string IconUrl { get; set; }
        public bool IsSelected { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// A group id queued for deletion (ProfileViewModel.IndividualGroupDetails).
    /// </summary>
    public class IndividualGrp
    {
        public int id { get; set; }
    }
}
