/*
 * Declares the JSON shapes of server replies, with snake_case property names that Json.NET binds
 * by name. ResultWrapper and ResultWrapperSingle pair a status code with message and response
 * payloads. The event detail model nests lists of activities, users, comments and event groups,
 * and the comment types nest a user summary.
 */
using System.Collections.Generic;
using IO.Swagger.Model;
using Newtonsoft.Json;

namespace ValleRo
{
    public class ResultWrapper<T>
    {
        public int status { get; set; }
        /// <summary>
        /// message uses the same element type T as response, so an error array is bound as the
        /// payload's shape.
        /// </summary>
        public List<T> message { get; set; }
        public List<T> response { get; set; }
    }

    public class ResultWrapperSingle<T>
    {
        public int status { get; set; }
        /// <summary>
        /// The single-item wrapper types message as MessageError, so error lists keyed by field
        /// bind here, while response holds one T.
        /// </summary>
        public MessageError message { get; set; }
        public T response { get; set; }
    }

    public class DetailsResponse
    {
        public string details { get; set; }
    }


    public class MessageError
    {
        /// <summary>
        /// Each property binds a JSON key of the same name holding an array of error strings; a key
        /// absent from the reply leaves its property null.
        /// </summary>
        public List<string> non_field_errors { get; set; }
        public List<string> email { get; set; }
    }

    public class EventDetailResponse
    {
        public int id { get; set; }
        public int user { get; set; }
        public string name { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string image { get; set; }
        public string description { get; set; }
        public string event_location { get; set; }
        public string organizer { get; set; }
        public int rsvp_limit { get; set; }
        /// <summary>
        /// Dates and times in this model remain strings; nothing here parses or validates them.
        /// </summary>
        public string rsvp_close_date { get; set; }
        public bool is_public { get; set; }
        public List<EventActivity> activities { get; set; }
        public List<UserEvents> users { get; set; }
        public List<CommentResponse> comments { get; set; }
        public int likes_count { get; set; }
        public bool rsvp_check { get; set; }
        public bool is_going { get; set; }
        public bool is_going_notgoing { get; set; }
        public bool is_like { get; set; }
        public int users_count { get; set; }
        public List<EventGroup> event_groups { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string start_time { get; set; }
        public string end_time { get; set; }
        public string comment { get; set; }
    }

    public class GroupInfo
    {
        public int id { get; set; }
        public string name { get; set; }
        public string group_owner { get; set; }
        public int group_type { get; set; }
        public string image { get; set; }
        public int members_count { get; set; }
    }

    public class EventGroup
    {
        /// <summary>
        /// Holds only the nested group_info object, matching one extra level of JSON nesting per
        /// linked group.
        /// </summary>
        public GroupInfo group_info { get; set; }
    }

    public class UserResponse
    {
        public int id { get; set; }
        public string image { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    public class CommentResponse
    {
        public int id { get; set; }
        public string comment_text { get; set; }
        public string create_date { get; set; }
        public UserResponse user_info { get; set; }
    }

    public class LikeEventResponse
    {
        public int likes_count { get; set; }
    }

    public class PostCommentResponse
    {
        public int id { get; set; }
        public bool is_deleted { get; set; }
        public string comment_text { get; set; }
        public string create_date { get; set; }
        public string update_date { get; set; }
        public int user { get; set; }
        /// <summary>
        /// event is a C# keyword, so the attribute binds the JSON key "event" to event_id.
        /// </summary>
        [JsonProperty("event")]
        public int event_id { get; set; }
    }
}
