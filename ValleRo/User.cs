namespace ValleRo
{
    /// <summary>
    /// Request body for signin, signup, sociallogin, checkemail and forgotpassword; each call
    /// fills only its own fields. registration_platform: 0 email, 1 Google, 2 Facebook, 3 Meetup.
    /// </summary>
    public class User
    {
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string confirm_password { get; set; }
        public string mobile { get; set; }
        public string device_id { get; set; }
        public string device_token { get; set; }
        /// <summary>
        /// "1" Android, "0" otherwise.
        /// </summary>
        public string device_type { get; set; }
        public int registration_platform { get; set; }
        public string fb_id { get; set; }
        public string google_id { get; set; }
        public string meetup_id { get; set; }
    }
}
