using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// Reply of /api/sociallogin/: the sign-in reply plus is_existing_user.
    /// </summary>
    public class SocialSignUpUserResponse
    {
        public int id { get; set; }
        public string access_token { get; set; }
        public string firstname { get; set; }
        public object lastname { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public bool is_existing_user { get; set; }
        public List<FreeTimeEventResponse> user_free_time { get; set; }
    }
}
