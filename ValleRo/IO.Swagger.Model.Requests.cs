/*
 * Defines the request shapes for the backend. Bodydata and its item classes are JSON bodies that
 * ApiClient writes with Newtonsoft. Newtonsoft honours these DataContract attributes, so only
 * DataMember properties are written, under their snake_case names, and null ones are dropped. The
 * lower-case request models are what callers build; the Api classes copy their fields into
 * Bodydata or into the URL path.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValleRo;

namespace IO.Swagger.Model
{
    /// <summary>
    /// Request body of the backend's create/update/cancel/contact calls; unset (null) fields are
    /// left out of the JSON.
    /// </summary>
    [DataContract]
    public class Bodydata
    {
        /// <summary>
        /// Every parameter defaults to null, so the Api classes call it with no arguments and fill
        /// fields by object initializer.
        /// </summary>
        public Bodydata(string Name = default(string), int? GroupType = default(int?), List<UserIntersts> Interests = default(List<UserIntersts>),
            List<Userid> Groupusers = default(List<Userid>), string Image = default(string), string City = default(string),
            string State = default(string), string Country = default(string), string EventLocation = default(string),
            string Organizer = default(string), string EventStartDateTime = default(string), string EventEndDateTime = default(string),
            int? RsvpLimit = default(int?), string RsvpCloseDate = default(string), string Description = default(string),
            bool? IsPublic = default(bool?), List<UserGroups> Groups = default(List<UserGroups>), int? Status = default(int?),
            string Email = default(string), string Message = default(string), bool? NotificationStatus = default(bool?),
            string Oldpassword = default(string), string Newpassword = default(string), string Firstname = default(string),
            string Lastname = default(string), string Mobile = default(string), int? EventId = default(int?),
            string CommentText = default(string), string Comment = default(string), int? UserId = default(int?),
            int? GroupId = default(int?))
        {
            this.Name = Name;
            this.GroupType = GroupType;
            this.Interests = Interests;
            this.Groupusers = Groupusers;
            this.Image = Image;
            this.City = City;
            this.State = State;
            this.Country = Country;
            this.EventLocation = EventLocation;
            this.Organizer = Organizer;
            this.EventStartDateTime = EventStartDateTime;
            this.EventEndDateTime = EventEndDateTime;
            this.RsvpLimit = RsvpLimit;
            this.RsvpCloseDate = RsvpCloseDate;
            this.Description = Description;
            this.IsPublic = IsPublic;
            this.Groups = Groups;
            this.Status = Status;
            this.Email = Email;
            this.Message = Message;
            this.NotificationStatus = NotificationStatus;
            this.Oldpassword = Oldpassword;
            this.Newpassword = Newpassword;
            this.Firstname = Firstname;
            this.Lastname = Lastname;
            this.Mobile = Mobile;
            this.EventId = EventId;
            this.CommentText = CommentText;
            this.Comment = Comment;
            this.UserId = UserId;
        }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// The default of int? is null, not 0, so GroupBody's group type 0 is still sent as
        /// "group_type":0. Tribes send 2.
        /// </summary>
        [DataMember(Name = "group_type", EmitDefaultValue = false)]
        public int? GroupType { get; set; }

        /// <summary>
        /// Each entry becomes {"activity_id": n}. An empty list is not null, so it is sent as
        /// "interests":[].
        /// </summary>
        [DataMember(Name = "interests", EmitDefaultValue = false)]
        public List<UserIntersts> Interests { get; set; }

        /// <summary>
        /// GroupBody appends the signed-in user last, so two chosen members produce three entries.
        /// </summary>
        [DataMember(Name = "groupusers", EmitDefaultValue = false)]
        public List<Userid> Groupusers { get; set; }

        /// <summary>
        /// GroupBody turns a null image into "", and an empty string is not dropped, so "image":""
        /// is sent.
        /// </summary>
        [DataMember(Name = "image", EmitDefaultValue = false)]
        public string Image { get; set; }

        [DataMember(Name = "city", EmitDefaultValue = false)]
        public string City { get; set; }

        [DataMember(Name = "state", EmitDefaultValue = false)]
        public string State { get; set; }

        [DataMember(Name = "country", EmitDefaultValue = false)]
        public string Country { get; set; }

        [DataMember(Name = "event_location", EmitDefaultValue = false)]
        public string EventLocation { get; set; }

        [DataMember(Name = "organizer", EmitDefaultValue = false)]
        public string Organizer { get; set; }

        [DataMember(Name = "event_start_date_time", EmitDefaultValue = false)]
        public string EventStartDateTime { get; set; }

        [DataMember(Name = "event_end_date_time", EmitDefaultValue = false)]
        public string EventEndDateTime { get; set; }

        [DataMember(Name = "rsvp_limit", EmitDefaultValue = false)]
        public int? RsvpLimit { get; set; }

        [DataMember(Name = "rsvp_close_date", EmitDefaultValue = false)]
        public string RsvpCloseDate { get; set; }

        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "is_public", EmitDefaultValue = false)]
        public bool? IsPublic { get; set; }

        [DataMember(Name = "groups", EmitDefaultValue = false)]
        public List<UserGroups> Groups { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public int? Status { get; set; }

        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }

        [DataMember(Name = "message", EmitDefaultValue = false)]
        public string Message { get; set; }

        [DataMember(Name = "notification_status", EmitDefaultValue = false)]
        public bool? NotificationStatus { get; set; }

        [DataMember(Name = "oldpassword", EmitDefaultValue = false)]
        public string Oldpassword { get; set; }

        [DataMember(Name = "newpassword", EmitDefaultValue = false)]
        public string Newpassword { get; set; }

        [DataMember(Name = "firstname", EmitDefaultValue = false)]
        public string Firstname { get; set; }

        [DataMember(Name = "lastname", EmitDefaultValue = false)]
        public string Lastname { get; set; }

        [DataMember(Name = "mobile", EmitDefaultValue = false)]
        public string Mobile { get; set; }

        [DataMember(Name = "event_id", EmitDefaultValue = false)]
        public int? EventId { get; set; }

        [DataMember(Name = "comment_text", EmitDefaultValue = false)]
        public string CommentText { get; set; }

        /// <summary>
        /// CancelEventAsync puts the cancel reason here, under "comment" rather than
        /// "comment_text".
        /// </summary>
        [DataMember(Name = "comment", EmitDefaultValue = false)]
        public string Comment { get; set; }

        /// <summary>
        /// DeleteUsersFromGroupAsync fills only this field. A null userId therefore sends the body
        /// {}.
        /// </summary>
        [DataMember(Name = "user_id", EmitDefaultValue = false)]
        public int? UserId { get; set; }
    }

    /// <summary>
    /// Wraps each interest id so it is written as an object rather than a bare number.
    /// </summary>
    [DataContract]
    public class UserIntersts
    {
        [DataMember(Name = "activity_id", EmitDefaultValue = false)]
        public int? ActivityId { get; set; }
    }

    [DataContract]
    public class UserGroups
    {
        [DataMember(Name = "attendeegroup_id", EmitDefaultValue = false)]
        public int? AttendeegroupId { get; set; }
    }

    /// <summary>
    /// The JSON key comes from the DataMember name, so _UserId is written as "user_id".
    /// </summary>
    [DataContract]
    public class Userid
    {
        [DataMember(Name = "user_id", EmitDefaultValue = false)]
        public int? _UserId { get; set; }
    }

    // Request models of the Api classes (ProfileViewModel.cs); the Api classes turn them into
    // Bodydata for the backend.

    public class GroupDetail
    {
        public string name { get; set; }
        /// <summary>
        /// Goes into the path /api/updategroup/{groupID}/, not into the body.
        /// </summary>
        public int groupID { get; set; }
        /// <summary>
        /// Null counts as no members; the signed-in user is still added.
        /// </summary>
        public IList<UserInfo> users { get; set; }
        public List<InterestActivity> intrests { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// Same fields as GroupDetail without the id. GroupsApi posts it with group_type 0;
    /// CreateTribeApi has the same shape and is posted with 2.
    /// </summary>
    public class CreateGroupApi
    {
        public string name { get; set; }
        public string image { get; set; }
        public IList<UserInfo> users { get; set; }
        public List<InterestActivity> intrests { get; set; }
    }

    public class CreateTribeApi
    {
        public string name { get; set; }
        public string image { get; set; }
        public IList<UserInfo> users { get; set; }
        public List<InterestActivity> intrests { get; set; }
    }

    /// <summary>
    /// ProfileApi copies these three into Bodydata's Name, Email and Message.
    /// </summary>
    public class ContactUsApi
    {
        public string email { get; set; }
        public string name { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// EventsApi reads only PageType and PageNo. A null PageNo means page 1.
    /// </summary>
    public class RequestEventsApi
    {
        public int? Limit { get; set; }
        public int? PageNo { get; set; }
        /// <summary>
        /// Matched exactly. "MyEvents Past" or "Past" reads passed events, "RSVPEvents Upcoming"
        /// and "RSVPEvents Past" read the RSVP lists, and anything else, null included, reads
        /// upcoming events.
        /// </summary>
        public string PageType { get; set; }
        public string ProfilePage { get; set; }
        public string SortBy { get; set; }
        public string Type { get; set; }
    }

    public class AddFavouriteApi
    {
        /// <summary>
        /// Group ids deleted one call at a time. A null or empty list deletes nothing and reports
        /// OK.
        /// </summary>
        public List<int> favourites { get; set; }
    }

    public class CancelEventReqApi
    {
        /// <summary>
        /// Concatenated into the path /api/cancelevent/{eventID}/.
        /// </summary>
        public int? eventID { get; set; }
        /// <summary>
        /// Sent as the body's comment field.
        /// </summary>
        public string cancelReason { get; set; }
    }
}
