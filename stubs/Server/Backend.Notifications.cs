// Stand-in for the app's REST backend, part 4: the signed-in user's notifications ("Event Cancel" when an
// event they go to or are invited to is cancelled, "New Group" when added to a group, "Event Invite" when an
// event names a group of theirs), newest first, and their count for the bell icon.
namespace ValleRo.Server;

public static class BackendNotifications
{
    public static void Map(WebApplication app, Store s)
    {
        app.Api("GET", "/api/notifications/", s, r =>
            r.Ok(r.Paged(s.Notifications.Where(n => n.UserId == r.User.Id).OrderByDescending(n => n.Sent).ThenByDescending(n => n.Id)
                .Select(n => new
                {
                    id = n.Id, title = n.Title, message = n.Message, sent_status = 1,
                    sent_date = Json.Stamp(n.Sent), create_date = Json.Stamp(n.Sent), modify_date = Json.Stamp(n.Sent),
                    user = n.UserId, event_id = n.EventId, attendeegroup_id = n.GroupId
                }))));

        app.Api("GET", "/api/notification-count/", s, r =>
            r.Ok(new { notification_count = s.Notifications.Count(n => n.UserId == r.User.Id) }), list: false);
    }
}
