using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NSServiceManager;
using ValleRo;

namespace IO.Swagger.Model
{
    /// <summary>
    /// Single-object envelope {status, message, response} of the backend (same keys as
    /// ResultWrapperSingle). ResponseData/ResponseObject are filled by the UserService calls that
    /// take a "token/..." path.
    /// </summary>
    public class ResponseWrapper
    {
        public int Status { get; set; }
        public ResponseArray Response { get; set; }
        public ResponseDataWrapper ResponseData { get; set; }
        public ResponseArray ResponseObject { get; set; }

        /// <summary>
        /// Lets the group-detail reply of IUserService.GetGroupDetail be read in this shape too
        /// (ProfileViewModel.GroupsTribesUsers.cs); the rows have the same JSON names.
        /// </summary>
        public static implicit operator ResponseWrapper(ResponseData<ServiceResponse<List<GroupDetailObject>>> data)
        {
            bool ok = data != null && data.Success && data.ResponseObject != null;
            return FromReply(ok ? data.ResponseObject.StatusCode : 0,
                ok && data.ResponseObject.Data != null ? JToken.FromObject(data.ResponseObject.Data) : null);
        }

        /// <summary>
        /// The ResponseData/ResponseObject shape of a backend reply: a list response fills
        /// ResponseArray, a single object is a one-row list; its first row is also
        /// SecondaryResponse, ResponseObject and Response.
        /// </summary>
        internal static ResponseWrapper FromReply(int status, JToken response)
        {
            var body = new ResponseDataBody { StatusCode = status, ResponseArray = new ObservableCollection<ResponseArray>() };
            if (response is JArray)
                body.ResponseArray = response.ToObject<ObservableCollection<ResponseArray>>();
            else if (response is JObject)
                body.ResponseArray.Add(response.ToObject<ResponseArray>());
            body.SecondaryResponse = body.ResponseArray.Count > 0 ? body.ResponseArray[0] : null;
            return new ResponseWrapper
            {
                Status = status,
                Response = body.SecondaryResponse,
                ResponseData = new ResponseDataWrapper { Response = body },
                ResponseObject = body.SecondaryResponse
            };
        }
    }

    public class ResponseDataWrapper
    {
        public ResponseDataBody Response { get; set; }
    }

    public class ResponseDataBody
    {
        public int StatusCode { get; set; }
        public ObservableCollection<ResponseArray> ResponseArray { get; set; }
        public ResponseArray SecondaryResponse { get; set; }
    }

    /// <summary>
    /// List envelope {status, response:[...]}.
    /// </summary>
    public class ResponseArrayWrapper
    {
        public int Status { get; set; }
        public List<ResponseArray> Response { get; set; }
    }

    /// <summary>
    /// One row of any list reply: an event, a group or tribe, or a user. JSON names are the
    /// backend's snake_case keys (those of UserDetailObject, GroupDetailObject, EventDetailResponse).
    /// </summary>
    public class ResponseArray
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Type { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Privacy { get; set; }

        /// <summary>
        /// (sic) The user's email.
        /// </summary>
        [JsonIgnore]
        public string EmaiId { get { return Email; } set { Email = value; } }

        [JsonProperty("start_date")]
        public string StartDate { get; set; }

        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("event_location")]
        public string EventLocation { get; set; }

        [JsonProperty("members_count")]
        public int? MembersCount { get; set; }

        [JsonProperty("attendeed_event_count")]
        public int? AttendeedEventCount { get; set; }

        [JsonProperty("notification_status")]
        public bool? NotificationStatus { get; set; }

        [JsonProperty("rsvp_check")]
        public bool? RsvpCheck { get; set; }

        [JsonProperty("is_going")]
        public bool IsGoing { get; set; }

        [JsonProperty("is_going_notgoing")]
        public bool? IsGoingNotgoing { get; set; }

        public int? Noofsmartbuddies { get; set; }

        public List<UserActivity> Activities { get; set; }

        [JsonProperty("user_info")]
        public ResponseArray UserInfo { get; set; }

        public List<UserEvents> Users { get; set; }
    }

    /// <summary>
    /// A member row {user_info:{...}}.
    /// </summary>
    public class UserEvents
    {
        [JsonProperty("user_info")]
        public ResponseArray UserInfo { get; set; }
    }

    /// <summary>
    /// {activity:{title, image}}.
    /// </summary>
    public class UserActivity
    {
        public string Activityid { get; set; }
        public ActivityInfo Activity { get; set; }
    }

    public class ActivityInfo
    {
        public string Title { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// Reply of ContactUs/CancelEvent: the backend's status as a string ("200", "401").
    /// </summary>
    public class StatusResponse
    {
        public string StatusCode { get; set; }
    }

    public class EventsResponse
    {
        public ObservableCollection<ResponseArray> ResponseArray { get; set; }
    }
}
