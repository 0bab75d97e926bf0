using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// One row of /api/searchuser/ (same fields as UserDetailObject).
    /// </summary>
    public class SearchUserObject
    {
        public int id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string image { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public bool is_email_display { get; set; }
        public bool is_mobile_display { get; set; }
        public List<Activities> activities { get; set; }
    }
}
