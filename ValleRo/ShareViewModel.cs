/*
 * The file holds plain data classes with snake_case property names for events, groups, interests
 * and free time. It also holds SessionManager, a static holder for session values. AccessToken and
 * UserName are kept in the Xamarin.Forms Application.Current.Properties dictionary. UserFreeTime
 * and UserId live only in static memory.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Start and end are each a single date-time string here, while EventResponse splits them into
    /// separate date and time fields.
    /// </summary>
    public class Event
    {
        public string image { get; set; }
        public string name { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string event_location { get; set; }
        public string organizer { get; set; }
        public string event_start_date_time { get; set; }
        public string event_end_date_time { get; set; }
        public string description { get; set; }
        public string rsvp_limit { get; set; }
        public string rsvp_close_date { get; set; }
        public bool is_public { get; set; }
        /// <summary>
        /// Groups and interests are referenced only by id through the small wrapper classes below.
        /// </summary>
        public List<Group> groups { get; set; }
        public List<CreateInterest> interests { get; set; }
    }

    public class Group
    {
        public int attendeegroup_id { get; set; }
    }

    public class CreateInterest
    {
        public int activity_id { get; set; }
    }

    /// <summary>
    /// Unlike CreateInterest's activity_id, this carries the id under the name activity.
    /// </summary>
    public class SetInterest
    {
        public int activity { get; set; }
    }

    public class SetInterestData
    {
        public List<SetInterest> interests { get; set; }
    }

    public class FreeTimeEvent
    {
        public string start_date_time { get; set; }
        public string end_date_time { get; set; }
        public List<CreateInterest> interests { get; set; }
    }

    /// <summary>
    /// The response splits start and end into separate date and time strings and adds the server id
    /// and user.
    /// </summary>
    public class EventResponse
    {
        public string event_start_date { get; set; }
        public string country { get; set; }
        public int id { get; set; }
        public string event_end_date { get; set; }
        public string organizer { get; set; }
        public string event_start_time { get; set; }
        public string city { get; set; }
        public int user { get; set; }
        public string name { get; set; }
        public string state { get; set; }
        public string event_location { get; set; }
        public string event_end_time { get; set; }
    }

    public class SetInterestResponse
    {
        public int user { get; set; }
        public int activity { get; set; }
    }

    public class UserFreeTimeActivity
    {
        public InterestActivity activity { get; set; }
    }

    public class FreeTimeEventResponse
    {
        public int id { get; set; }
        public int user { get; set; }
        /// <summary>
        /// Each entry wraps an InterestActivity rather than a bare id.
        /// </summary>
        public List<UserFreeTimeActivity> user_free_time_activity { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
    }

    public class GroupsResponse
    {
        public int id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        public int members_count { get; set; }
        /// <summary>
        /// The one camel-case member, a selection flag carried next to the group's id, name, image
        /// and member count.
        /// </summary>
        public bool isSelected { get; set; }
    }

    public class LikeEventModel
    {
        public int event_id { get; set; }
    }

    public static class SessionManager
    {
        /// <summary>
        /// Returns an empty string when the key is absent or its stored value's text is empty, and
        /// the stored text otherwise.
        /// </summary>
        public static string AccessToken
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("AccessToken"))
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(Application.Current.Properties["AccessToken"].ToString()))
                {
                    return Convert.ToString(Application.Current.Properties["AccessToken"]);
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Writes into the Properties dictionary. Storing "" makes the getter return "",
                // the same as a missing key.
                Application.Current.Properties["AccessToken"] = value;
            }
        }

        /// <summary>
        /// Follows the same missing-or-empty rule as AccessToken, under the "UserName" key.
        /// </summary>
        public static string UserName
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("UserName"))
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(Application.Current.Properties["UserName"].ToString()))
                {
                    return Convert.ToString(Application.Current.Properties["UserName"]);
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                Application.Current.Properties["UserName"] = value;
            }
        }

        /// <summary>
        /// Held only in a static field, so unlike the two properties above it is not kept in
        /// Application.Current.Properties.
        /// </summary>
        public static FreeTimeEventResponse UserFreeTime { get; set; }

        /// <summary>
        /// Also static-only; it reads 0 until something assigns it.
        /// </summary>
        public static int UserId { get; set; }
    }
}
