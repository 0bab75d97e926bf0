// Stand-in for the app's REST backend, part 2: events (create, update, cancel with a reason, details;
// the members of the groups an event names are told they are invited),
// the event lists (all, recommended, free time, mine and RSVP upcoming/past, search; 20 a page),
// likes, comments and attendance. Times go out in UTC ("yyyy-MM-dd" + "HH:mm:ss").
using System.Globalization;

namespace ValleRo.Server;

public static class BackendEvents
{
    public static void Map(WebApplication app, Store s)
    {
        app.Api("POST", "/api/event/", s, r =>
        {
            var e = new Event { OwnerId = r.User.Id, Organizer = (r.User.FirstName + " " + r.User.LastName).Trim() };
            var error = Apply(s, r.User, e, r.Body, create: true);
            if (error != null) return r.Fail(111, error);
            e.Id = s.NextId();
            s.Events[e.Id] = e;
            Invite(s, e, new List<int>());
            return r.Ok(s.EventResponse(e));
        });

        app.Api("PUT", "/api/updateevent/{id}/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Id(), out var e) || e.OwnerId != r.User.Id) return r.Fail(404, "Event not found.");
            if (e.Cancelled) return r.Fail(111, "A cancelled event can't be changed.");
            var copy = e.Clone();
            var error = Apply(s, r.User, copy, r.Body, create: false);
            if (error != null) return r.Fail(111, error);
            s.Events[e.Id] = copy;
            Invite(s, copy, e.Groups);
            return r.Ok(s.EventResponse(copy));
        });

        // Cancelling tells everyone going and every member of the event's groups.
        app.Api("PUT", "/api/cancelevent/{id}/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Id(), out var e) || e.OwnerId != r.User.Id) return r.Fail(404, "Event not found.");
            if (e.Cancelled) return r.Fail(111, "The event is already cancelled.");
            e.Cancelled = true;
            e.CancelReason = r.Body.Str("comment")?.Trim() ?? "";
            var told = e.Going.Concat(e.Groups.Where(s.Groups.ContainsKey).SelectMany(g => s.Groups[g].Members))
                .Where(u => u != e.OwnerId).Distinct();
            foreach (var u in told)
                s.Notify(u, "Event Cancel", $"{e.Name} has been cancelled." + (e.CancelReason.Length > 0 ? " Reason: " + e.CancelReason : ""), eventId: e.Id);
            return r.Ok(s.EventResponse(e));
        });

        app.Api("GET", "/api/detailsevent/{id}/", s, r => Detail(s, r), listMessage: true);
        app.Api("GET", "/api/canceleventdetails/{id}/", s, r => Detail(s, r), listMessage: true);

        var now = () => DateTimeOffset.UtcNow;
        List(app, s, "allevents", (me, e) => Visible(s, me, e) && e.End >= now());
        List(app, s, "recommendedevents", (me, e) => Visible(s, me, e) && e.End >= now() && e.OwnerId != me.Id
            && e.Activities.Intersect(me.Activities).Any());
        List(app, s, "freetimeevents", (me, e) => me.FreeTime is FreeTime f && Visible(s, me, e)
            && e.Start.UtcDateTime < f.End && e.End.UtcDateTime > f.Start && e.End >= now()
            && (f.Activities.Count == 0 || e.Activities.Intersect(f.Activities).Any()));
        List(app, s, "upcomingevents", (me, e) => e.OwnerId == me.Id && !e.Cancelled && e.End >= now());
        List(app, s, "passedevents", (me, e) => e.OwnerId == me.Id && !e.Cancelled && e.End < now(), newestFirst: true);
        List(app, s, "rsvpupcomingevents", (me, e) => e.Rsvp.GetValueOrDefault(me.Id) == 2 && !e.Cancelled && e.End >= now());
        List(app, s, "rsvppassedevents", (me, e) => e.Rsvp.GetValueOrDefault(me.Id) == 2 && !e.Cancelled && e.End < now(), newestFirst: true);

        app.Api("GET", "/api/searchevent/", s, r =>
        {
            var term = r.Query("search_term").Trim();
            var found = term.Length == 0 ? Enumerable.Empty<Event>() : s.Events.Values.Where(e => Visible(s, r.User, e) &&
                (e.Name.Contains(term, StringComparison.OrdinalIgnoreCase) || e.Location.Contains(term, StringComparison.OrdinalIgnoreCase)
                 || e.Description.Contains(term, StringComparison.OrdinalIgnoreCase)));
            return r.Ok(r.Paged(found.OrderBy(e => e.End < now()).ThenBy(e => e.Start).Select(s.EventListing)));
        });

        app.Api("POST", "/api/likeevent/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Body.Int("event_id") ?? 0, out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
            if (!e.Likes.Remove(r.User.Id)) e.Likes.Add(r.User.Id);
            return r.Ok(new { likes_count = e.Likes.Count, is_like = e.Likes.Contains(r.User.Id) });
        });

        app.Api("GET", "/api/geteventcomments/{id}/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Id(), out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
            return r.Ok(r.Paged(CommentsOf(s, e).Select(c => CommentJson(s, c))));
        }, listMessage: true);

        app.Api("POST", "/api/seteventcomment/", s, r =>
        {
            var text = r.Body.Str("comment_text")?.Trim() ?? "";
            if (!s.Events.TryGetValue(r.Body.Int("event_id") ?? 0, out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
            if (text.Length == 0) return r.Fail(111, "Comment can't be empty.");
            var c = new Comment { Id = s.NextId(), EventId = e.Id, UserId = r.User.Id, Text = text };
            s.Comments[c.Id] = c;
            return r.Ok(new
            {
                id = c.Id, is_deleted = false, comment_text = c.Text, create_date = Json.Stamp(c.Created),
                update_date = Json.Stamp(c.Updated), user = c.UserId, @event = c.EventId
            });
        });

        app.Api("PUT", "/api/comment/{id}/", s, r =>
        {
            if (!s.Comments.TryGetValue(r.Id(), out var c) || c.Deleted) return r.Fail(404, "Comment not found.");
            if (c.UserId != r.User.Id) return r.Fail(111, "You can only edit your own comment.");
            var text = r.Body.Str("comment_text")?.Trim() ?? "";
            if (text.Length == 0) return r.Fail(111, "Comment can't be empty.");
            c.Text = text;
            c.Updated = DateTime.UtcNow;
            return r.Ok(CommentJson(s, c));
        });

        // The comment's author or the event's organizer may delete it.
        app.Api("PUT", "/api/commentdelete/{id}/", s, r =>
        {
            if (!s.Comments.TryGetValue(r.Id(), out var c) || c.Deleted) return r.Fail(404, "Comment not found.");
            if (c.UserId != r.User.Id && s.Events[c.EventId].OwnerId != r.User.Id) return r.Fail(111, "You can't delete this comment.");
            c.Deleted = true;
            c.Updated = DateTime.UtcNow;
            return r.Ok(new { id = c.Id, is_deleted = true });
        });

        app.Api("GET", "/api/attedees/{id}/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Id(), out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
            return r.Ok(r.Paged(e.Going.Select(u => new { user_info = s.UserRow(s.Users[u]) })));
        });

        // status 2 going, 3 not going; going is refused (111) once RSVP is closed or the event is full.
        app.Api("PUT", "/api/attendeventconfirmation/{id}/", s, r =>
        {
            if (!s.Events.TryGetValue(r.Id(), out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
            if (e.OwnerId == r.User.Id) return r.Fail(400, "The organizer can't RSVP to their own event.");
            if (e.Cancelled || e.End < DateTimeOffset.UtcNow) return r.Fail(111, "The event is over or cancelled.");
            var status = r.Body.Int("status");
            if (status == 2)
            {
                if (e.Rsvp.GetValueOrDefault(r.User.Id) != 2 && RsvpClosed(e))
                    return r.Fail(111, DateTimeOffset.UtcNow > e.RsvpClose ? "The last date to RSVP has passed." : "Event capacity is full.");
                e.Rsvp[r.User.Id] = 2;
            }
            else if (status == 3)
                e.Rsvp[r.User.Id] = 3;
            else
                return r.Fail(400, "status must be 2 (going) or 3 (not going).");
            var (check, going, over) = RsvpState(e, r.User);
            return r.Ok(new { rsvp_check = check, is_going = going, is_going_notgoing = over });
        });
    }

    static void List(WebApplication app, Store s, string name, Func<User, Event, bool> filter, bool newestFirst = false) =>
        app.Api("GET", $"/api/{name}/", s, r =>
        {
            var found = s.Events.Values.Where(e => filter(r.User, e));
            var ordered = newestFirst ? found.OrderByDescending(e => e.Start) : found.OrderBy(e => e.Start);
            return r.Ok(r.Paged(ordered.ThenBy(e => e.Id).Select(s.EventListing)));
        });

    /// <summary>"Event Invite" to each member of the event's groups but its organizer, once: on an update,
    /// only to those the groups it named before did not hold.</summary>
    static void Invite(Store s, Event e, List<int> groupsBefore)
    {
        IEnumerable<int> Members(List<int> groups) => groups.Where(s.Groups.ContainsKey).SelectMany(g => s.Groups[g].Members);
        var owner = s.Users[e.OwnerId];
        foreach (var u in Members(e.Groups).Except(Members(groupsBefore)).Where(u => u != e.OwnerId))
            s.Notify(u, "Event Invite", $"{(owner.FirstName + " " + owner.LastName).Trim()} invited you to {e.Name}.", eventId: e.Id);
    }

    static bool Visible(Store s, User me, Event e) => !e.Cancelled && s.CanSee(me, e);

    static bool RsvpClosed(Event e) =>
        DateTimeOffset.UtcNow > e.RsvpClose || (e.RsvpLimit > 0 && e.Going.Count >= e.RsvpLimit);

    /// <summary>rsvp_check: RSVP closed (date passed or full); is_going_notgoing: cancelled or over (no more answers).</summary>
    static (bool check, bool going, bool over) RsvpState(Event e, User me) =>
        (RsvpClosed(e), e.Rsvp.GetValueOrDefault(me.Id) == 2, e.Cancelled || e.End < DateTimeOffset.UtcNow);

    static IEnumerable<Comment> CommentsOf(Store s, Event e) =>
        s.Comments.Values.Where(c => c.EventId == e.Id && !c.Deleted).OrderByDescending(c => c.Created).ThenByDescending(c => c.Id);

    static object CommentJson(Store s, Comment c)
    {
        var u = s.Users[c.UserId];
        return new
        {
            id = c.Id, comment_text = c.Text, create_date = Json.Stamp(c.Created),
            user_info = new { id = u.Id, image = u.Image, firstname = u.FirstName, lastname = u.LastName }
        };
    }

    static IResult Detail(Store s, Req r)
    {
        if (!s.Events.TryGetValue(r.Id(), out var e) || !s.CanSee(r.User, e)) return r.Fail(404, "Event not found.");
        var (start, end) = (e.Start.UtcDateTime, e.End.UtcDateTime);
        var (check, going, over) = RsvpState(e, r.User);
        return r.Ok(new[]
        {
            new
            {
                id = e.Id, user = e.OwnerId, name = e.Name, city = e.City, state = e.State, country = e.Country,
                image = e.Image, description = e.Description, event_location = e.Location, organizer = e.Organizer,
                rsvp_limit = e.RsvpLimit,
                rsvp_close_date = e.RsvpClose.ToOffset(e.Start.Offset).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                is_public = e.IsPublic,
                activities = s.Activities(e.Activities),
                users = e.Going.Select(u => new { user_info = s.UserRow(s.Users[u]) }).ToList(),
                comments = CommentsOf(s, e).Select(c => CommentJson(s, c)).ToList(),
                likes_count = e.Likes.Count,
                rsvp_check = check, is_going = going, is_going_notgoing = over,
                is_like = e.Likes.Contains(r.User.Id),
                users_count = e.Going.Count,
                event_groups = e.Groups.Where(s.Groups.ContainsKey).Select(g => new { group_info = s.GroupRow(s.Groups[g]) }).ToList(),
                start_date = Json.Date(start), start_time = Json.Time(start), end_date = Json.Date(end), end_time = Json.Time(end),
                comment = e.CancelReason, is_cancelled = e.Cancelled
            }
        });
    }

    /// <summary>
    /// Copies the sent fields onto the event (create: all required ones; update: only those sent,
    /// an empty image keeping the current one). Returns an error message or null.
    /// </summary>
    static string? Apply(Store s, User me, Event e, Body b, bool create)
    {
        string? Text(string key) => b.Str(key)?.Trim();
        if (create || b.Has("name")) e.Name = Text("name") ?? "";
        if (e.Name.Length == 0) return "Event name is required.";
        var image = Text("image");
        if (!string.IsNullOrEmpty(image)) e.Image = BackendAuth.ImageName(image);
        if (b.Has("city")) e.City = Text("city")!;
        if (b.Has("state")) e.State = Text("state")!;
        if (b.Has("country")) e.Country = Text("country")!;
        if (b.Has("event_location")) e.Location = Text("event_location")!;
        if (b.Has("organizer") && Text("organizer")!.Length > 0) e.Organizer = Text("organizer")!;
        if (b.Has("description")) e.Description = Text("description")!;
        if (b.Bool("is_public") is bool pub) e.IsPublic = pub;

        if (create || b.Has("event_start_date_time"))
        {
            if (Json.Offset(b.Str("event_start_date_time")) is not DateTimeOffset start) return "A valid start date and time is required.";
            e.Start = start;
        }
        if (create || b.Has("event_end_date_time"))
        {
            if (Json.Offset(b.Str("event_end_date_time")) is not DateTimeOffset end) return "A valid end date and time is required.";
            e.End = end;
        }
        if (e.End <= e.Start) return "The event must end after it starts.";

        if (b.Has("rsvp_limit"))
        {
            if (b.Int("rsvp_limit") is not int limit || limit < 0) return "RSVP limit must be a whole number.";
            e.RsvpLimit = limit;
        }
        // "yyyy-MM-dd HH:mm:ss" in the organizer's local time: read with the start's offset.
        if (b.Has("rsvp_close_date"))
        {
            if (!DateTime.TryParse(b.Str("rsvp_close_date"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var close))
                return "A valid RSVP close date is required.";
            e.RsvpClose = new DateTimeOffset(DateTime.SpecifyKind(close, DateTimeKind.Unspecified), e.Start.Offset);
        }
        else if (create)
            e.RsvpClose = e.Start;
        if (e.RsvpClose > e.End) return "The RSVP close date must be before the event ends.";

        if (create || b.Has("interests"))
        {
            var ids = b.Ids("interests", "activity_id", "activity") ?? new();
            if (ids.Count == 0 || ids.Any(i => !s.ActivityById.ContainsKey(i))) return "Pick at least one valid interest.";
            e.Activities = ids.Distinct().ToList();
        }
        if (b.Has("groups"))
        {
            var ids = b.Ids("groups", "attendeegroup_id", "id") ?? new();
            if (ids.Any(g => !s.Groups.TryGetValue(g, out var grp) || !grp.Members.Contains(me.Id))) return "You can only invite groups you belong to.";
            e.Groups = ids.Distinct().ToList();
        }
        return null;
    }
}
