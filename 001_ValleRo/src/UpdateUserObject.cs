namespace ValleRo
{
    /// <summary>
    /// The user as /api/updateuser/ returns it (UpdateUserResponse.response); only the notification
    /// flag is read.
    /// </summary>
    public class UpdateUserObject
    {
        public int id { get; set; }
        public bool notification_status { get; set; }
    }
}
