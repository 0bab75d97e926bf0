// In-memory data of the app's REST backend stand-in (used by Backend.*.cs and OAuthToken.cs), plus the
// JSON shapes the app's model classes read for users, activities, events and groups.
using System.Security.Cryptography;
using System.Text.Json;

namespace ValleRo.Server;

public sealed class User
{
    public int Id;
    public string Email = "", Password = "", FirstName = "", LastName = "", Mobile = "", Image = "";
    public string City = "", State = "", Country = "";
    public string DeviceId = "", DeviceToken = "";
    public int DeviceType, Platform;
    public string GoogleId = "", FbId = "", MeetupId = "";
    public DateTime Joined = DateTime.UtcNow;
    public DateTime? LastLogin;
    public bool Notifications = true, ShowEmail, ShowMobile;
    public List<int> Activities = new();
    public FreeTime? FreeTime;
}

public sealed class FreeTime
{
    public int Id;
    public DateTime Start, End; // UTC
    public List<int> Activities = new();
}

public sealed class Event
{
    public int Id, OwnerId, RsvpLimit;
    public string Name = "", Image = "", City = "", State = "", Country = "", Location = "", Organizer = "", Description = "";
    public DateTimeOffset Start, End, RsvpClose;
    public bool IsPublic = true, Cancelled;
    public string CancelReason = "";
    public List<int> Activities = new(), Groups = new();
    public HashSet<int> Likes = new();
    /// <summary>User id -> 2 going / 3 not going, in answer order.</summary>
    public Dictionary<int, int> Rsvp = new();
    public List<int> Going => Rsvp.Where(r => r.Value == 2).Select(r => r.Key).ToList();

    /// <summary>A copy to edit (likes and answers stay shared).</summary>
    public Event Clone()
    {
        var c = (Event)MemberwiseClone();
        c.Activities = new(Activities);
        c.Groups = new(Groups);
        return c;
    }
}

public sealed class Comment
{
    public int Id, EventId, UserId;
    public string Text = "";
    public DateTime Created = DateTime.UtcNow, Updated = DateTime.UtcNow;
    public bool Deleted;
}

public sealed class Group
{
    /// <summary>0 custom group, 2 tribe (1: the computed similar-interest groups, never stored).</summary>
    public int Id, OwnerId, Type;
    public string Name = "", Image = "";
    public List<int> Members = new(), Activities = new();
    public DateTime Created = DateTime.UtcNow;
}

public sealed class Notification
{
    public int Id, UserId, EventId, GroupId;
    public string Title = "", Message = "";
    public DateTime Sent = DateTime.UtcNow;
}

public sealed class ResetCode
{
    public int Id, UserId;
    public string Code = "";
    public DateTime Created = DateTime.UtcNow, Expires, Updated = DateTime.UtcNow;
    public bool Verified, Used;
}

public sealed class Activity
{
    public int id { get; set; }
    public string title { get; set; } = "";
    public string description { get; set; } = "";
    public string image { get; set; } = "";
}

public sealed class InterestCategory
{
    public int id { get; set; }
    public string title { get; set; } = "";
    public string description { get; set; } = "";
    public string image { get; set; } = "";
    public List<Activity> activities { get; set; } = new();
}

public sealed class Store
{
    /// <summary>Similar-interest groups are one per activity, with this id offset.</summary>
    public const int SimilarGroupBase = 1_000_000;

    public readonly Dictionary<string, int> Tokens = new(); // bearer -> user id (0: app token)
    public readonly Dictionary<int, User> Users = new();
    public readonly Dictionary<int, Event> Events = new();
    public readonly Dictionary<int, Comment> Comments = new();
    public readonly Dictionary<int, Group> Groups = new();
    public readonly List<Notification> Notifications = new();
    public readonly List<ResetCode> ResetCodes = new();
    public readonly HashSet<(int user, int activity)> LeftSimilarGroups = new();
    public readonly List<InterestCategory> Catalogue;
    public readonly Dictionary<int, Activity> ActivityById;
    int lastId;

    public Store(string interestsFile)
    {
        Catalogue = JsonSerializer.Deserialize<List<InterestCategory>>(File.ReadAllText(interestsFile)) ?? new();
        ActivityById = Catalogue.SelectMany(c => c.activities).ToDictionary(a => a.id);
    }

    public int NextId() => ++lastId;

    public static string Bearer(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
    }

    public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();

    public string IssueToken(int userId)
    {
        var token = NewSecret();
        Tokens[token] = userId;
        return token;
    }

    public User? UserByEmail(string? email) =>
        string.IsNullOrWhiteSpace(email) ? null
        : Users.Values.FirstOrDefault(u => u.Email.Equals(email.Trim(), StringComparison.OrdinalIgnoreCase));

    public void Notify(int userId, string title, string message, int eventId = 0, int groupId = 0) =>
        Notifications.Add(new Notification { Id = NextId(), UserId = userId, Title = title, Message = message, EventId = eventId, GroupId = groupId });

    public List<int> ValidActivities(IEnumerable<int>? ids) => (ids ?? Enumerable.Empty<int>()).Where(ActivityById.ContainsKey).Distinct().ToList();

    public bool CanSee(User me, Event e) =>
        e.IsPublic || e.OwnerId == me.Id || e.Rsvp.ContainsKey(me.Id)
        || e.Groups.Any(g => Groups.TryGetValue(g, out var grp) && grp.Members.Contains(me.Id));

    // ---- JSON shapes ----

    public object ActivityJson(int id)
    {
        var a = ActivityById.GetValueOrDefault(id) ?? new Activity { id = id };
        return new { a.id, a.title, a.description, a.image, is_active = true };
    }

    public List<object> Activities(IEnumerable<int> ids) => ids.Select(id => (object)new { activity = ActivityJson(id) }).ToList();

    /// <summary>A user as a member/attendee/search row (user_info, SearchUserObject, SimilarInterestGroupUser).</summary>
    public object UserRow(User u) => new
    {
        id = u.Id,
        firstname = u.FirstName, lastname = u.LastName, email = u.Email, mobile = u.Mobile, image = u.Image,
        city = u.City, state = u.State, country = u.Country,
        is_email_display = u.ShowEmail, is_mobile_display = u.ShowMobile,
        activities = Activities(u.Activities)
    };

    public object FreeTimeJson(User u, FreeTime f) => new
    {
        id = f.Id, user = u.Id,
        user_free_time_activity = Activities(f.Activities),
        start_date = Json.Date(f.Start), end_date = Json.Date(f.End),
        start_time = Json.Time(f.Start), end_time = Json.Time(f.End)
    };

    public List<object> FreeTimeList(User u) => u.FreeTime == null ? new List<object>() : new List<object> { FreeTimeJson(u, u.FreeTime) };

    /// <summary>The signed-in user as sign-in/sign-up/details replies carry it (UserDetailObject and kin).</summary>
    public object UserDetail(User u, string? accessToken = null, bool? existing = null) => new
    {
        id = u.Id, email = u.Email, firstname = u.FirstName, lastname = u.LastName, image = u.Image,
        city = u.City, state = u.State, country = u.Country,
        fb_id = u.FbId, google_id = u.GoogleId, meetup_id = u.MeetupId,
        device_id = u.DeviceId, device_token = u.DeviceToken, device_type = u.DeviceType,
        date_joined = Json.Stamp(u.Joined), is_active = true, mobile = u.Mobile,
        registration_platform = u.Platform,
        last_login = u.LastLogin is DateTime l ? Json.Stamp(l) : null,
        password = "",
        notification_status = u.Notifications,
        user_free_time = FreeTimeList(u),
        attendeed_event_count = Events.Values.Count(e => !e.Cancelled && e.Rsvp.GetValueOrDefault(u.Id) == 2),
        activities = Activities(u.Activities),
        is_email_display = u.ShowEmail, is_mobile_display = u.ShowMobile,
        access_token = accessToken ?? "",
        is_existing_user = existing ?? true
    };

    public object EventListing(Event e)
    {
        var s = e.Start.UtcDateTime; var en = e.End.UtcDateTime;
        return new
        {
            id = e.Id, name = e.Name, image = e.Image, event_location = e.Location,
            start_date = Json.Date(s), start_time = Json.Time(s), end_date = Json.Date(en), end_time = Json.Time(en),
            city = e.City, state = e.State, country = e.Country, is_public = e.IsPublic, is_cancelled = e.Cancelled
        };
    }

    /// <summary>EventResponse (create/update/cancel replies).</summary>
    public object EventResponse(Event e)
    {
        var s = e.Start.UtcDateTime; var en = e.End.UtcDateTime;
        return new
        {
            id = e.Id, user = e.OwnerId, name = e.Name, city = e.City, state = e.State, country = e.Country,
            organizer = e.Organizer, event_location = e.Location,
            event_start_date = Json.Date(s), event_start_time = Json.Time(s),
            event_end_date = Json.Date(en), event_end_time = Json.Time(en)
        };
    }

    public object GroupRow(Group g) => new
    {
        id = g.Id, name = g.Name, image = g.Image, group_type = g.Type,
        type = g.Type == 1 ? "SimilarGroups" : "CustomGroups",
        group_owner = g.OwnerId.ToString(), members_count = g.Members.Count
    };

    /// <summary>The similar-interest group of one activity: every user with it who has not left it.</summary>
    public Group SimilarGroup(int activityId)
    {
        var a = ActivityById[activityId];
        return new Group
        {
            Id = SimilarGroupBase + activityId, Type = 1, Name = a.title, Image = a.image,
            Activities = new() { activityId },
            Members = Users.Values.Where(u => u.Activities.Contains(activityId) && !LeftSimilarGroups.Contains((u.Id, activityId)))
                .Select(u => u.Id).ToList()
        };
    }
}
