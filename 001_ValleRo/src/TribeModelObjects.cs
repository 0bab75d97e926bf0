using System.Collections.Generic;

namespace ValleRo
{
    /// <summary>
    /// Member of a group detail reply (GroupUserObject.user_info, SimilarGroupDetailObject.users).
    /// </summary>
    public class UserInfoObject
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
        public List<UserActivityObject> activities { get; set; }
    }

    /// <summary>
    /// A member's interest (UserActivityObject.activity).
    /// </summary>
    public class InnerActivityObject
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public bool is_active { get; set; }
    }

    /// <summary>
    /// A group's interest (GroupActivityObject.activity).
    /// </summary>
    public class InnerGroupActivityObject
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public bool is_active { get; set; }
    }

    /// <summary>
    /// Member of a similar-interest group detail (Response1.users).
    /// </summary>
    public class User1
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
        public List<Activity4> activities { get; set; }
    }

    /// <summary>
    /// Activity4.activity.
    /// </summary>
    public class Activity2
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public bool is_active { get; set; }
    }
}
