// Stand-in for the app's REST backend, part 3: groups (group_type 0) and tribes (group_type 2): create,
// update, delete or leave, members add/remove, details, the lists (mine, others', tribes, all), and the
// similar-interest groups (one per interest, computed from users' interests; listed once shared).
namespace ValleRo.Server;

/// <summary>
/// Google Places itself answers REQUEST_DENIED for a key it does not recognise. This stub lets any
/// non-empty key through.
/// </summary>
public static class BackendGroups
{
    public static void Map(WebApplication app, Store s)
    {
        app.Api("POST", "/api/group/", s, r =>
        {
            var type = r.Body.Int("group_type") ?? 0;
            if (type != 0 && type != 2) return r.Fail(111, "group_type must be 0 (group) or 2 (tribe).");
            var g = new Group { Id = s.NextId(), OwnerId = r.User.Id, Type = type };
            var error = Apply(s, g, r.Body, create: true);
            if (error != null) return r.Fail(111, error);
            s.Groups[g.Id] = g;
            if (g.Type == 0)
                foreach (var m in g.Members.Where(m => m != g.OwnerId))
                    s.Notify(m, "New Group", $"{OwnerName(s, g)} added you to the group {g.Name}.", groupId: g.Id);
            return r.Ok(s.GroupRow(g));
        });

        app.Api("PUT", "/api/updategroup/{id}/", s, r =>
        {
            if (!s.Groups.TryGetValue(r.Id(), out var g) || g.OwnerId != r.User.Id) return r.Fail(404, "Group not found.");
            var before = g.Members.ToList();
            var edited = new Group { Id = g.Id, OwnerId = g.OwnerId, Type = g.Type, Name = g.Name, Image = g.Image,
                Members = g.Members.ToList(), Activities = g.Activities.ToList(), Created = g.Created };
            var error = Apply(s, edited, r.Body, create: false);
            if (error != null) return r.Fail(111, error);
            s.Groups[g.Id] = edited;
            if (edited.Type == 0)
                foreach (var m in edited.Members.Except(before).Where(m => m != g.OwnerId))
                    s.Notify(m, "New Group", $"{OwnerName(s, g)} added you to the group {edited.Name}.", groupId: g.Id);
            return r.Ok(s.GroupRow(edited));
        });

        // The owner deletes the group; a member leaves it (a similar-interest group: stops showing in it).
        app.Api("PUT", "/api/cancelgroup/{id}/", s, r =>
        {
            var id = r.Id();
            var me = r.User.Id;
            if (id > Store.SimilarGroupBase && r.User.Activities.Contains(id - Store.SimilarGroupBase))
            {
                var left = s.SimilarGroup(id - Store.SimilarGroupBase);
                s.LeftSimilarGroups.Add((me, id - Store.SimilarGroupBase));
                return r.Ok(s.GroupRow(left));
            }
            if (!s.Groups.TryGetValue(id, out var g) || !g.Members.Contains(me) && g.OwnerId != me) return r.Fail(404, "Group not found.");
            if (g.OwnerId == me)
            {
                s.Groups.Remove(id);
                foreach (var e in s.Events.Values) e.Groups.Remove(id);
            }
            else
                g.Members.Remove(me);
            return r.Ok(s.GroupRow(g));
        });

        // The owner removes a member; a member may remove only themself (leaving).
        app.Api("PUT", "/api/removegroupmember/{id}", s, r =>
        {
            var (id, me, userId) = (r.Id(), r.User.Id, r.Body.Int("user_id") ?? 0);
            if (id > Store.SimilarGroupBase && userId == me && r.User.Activities.Contains(id - Store.SimilarGroupBase))
            {
                s.LeftSimilarGroups.Add((me, id - Store.SimilarGroupBase));
                return r.Ok(s.GroupRow(s.SimilarGroup(id - Store.SimilarGroupBase)));
            }
            if (!s.Groups.TryGetValue(id, out var g) || (g.OwnerId != me && !(userId == me && g.Members.Contains(me))))
                return r.Fail(404, "Group not found.");
            if (userId == g.OwnerId) return r.Fail(111, "The owner can't be removed.");
            if (!g.Members.Remove(userId)) return r.Fail(111, "The user is not a member.");
            return r.Ok(s.GroupRow(g));
        });

        app.Api("POST", "/api/tribememberadd/", s, r =>
        {
            var userId = r.Body.Int("user_id") ?? 0;
            if (!s.Users.ContainsKey(userId)) return r.Fail(111, "Unknown user.");
            var ids = r.Body.Ids("tribes", "attendeegroup_id", "id") ?? new();
            if (ids.Count == 0) return r.Fail(111, "Pick at least one tribe.");
            if (ids.Any(t => !s.Groups.TryGetValue(t, out var g) || g.OwnerId != r.User.Id || g.Type != 2)) return r.Fail(111, "Unknown tribe.");
            foreach (var t in ids)
                if (!s.Groups[t].Members.Contains(userId)) s.Groups[t].Members.Add(userId);
            return r.Ok(new { user_id = userId, tribes = ids.Select(t => new { attendeegroup_id = t }) });
        });

        app.Api("GET", "/api/detailsgroup/{id}/", s, r =>
        {
            var g = Find(s, r);
            if (g == null) return r.Fail(404, "Group not found.");
            return r.Ok(new[]
            {
                new
                {
                    id = g.Id, name = g.Name, image = g.Image, group_type = g.Type, group_owner = g.OwnerId.ToString(),
                    users = g.Members.Select(m => new { user_info = s.UserRow(s.Users[m]) }).ToList(),
                    activities = s.Activities(g.Activities)
                }
            });
        });

        app.Api("GET", "/api/similarinterestgroupdetails/{id}/", s, r =>
        {
            var id = r.Id() - Store.SimilarGroupBase;
            if (!s.ActivityById.ContainsKey(id)) return r.Fail(404, "Group not found.");
            var g = s.SimilarGroup(id);
            return r.Ok(new[] { new { id = g.Id, name = g.Name, image = g.Image, users = g.Members.Select(m => s.UserRow(s.Users[m])).ToList() } });
        });

        GroupList(app, s, "mygroups", (me, g) => g.Type == 0 && g.OwnerId == me.Id);
        GroupList(app, s, "customgroups", (me, g) => g.Type == 0 && g.OwnerId != me.Id && g.Members.Contains(me.Id));
        GroupList(app, s, "mytribes", (me, g) => g.Type == 2 && g.OwnerId == me.Id);
        GroupList(app, s, "allgroups", (me, g) => g.Members.Contains(me.Id));

        app.Api("GET", "/api/similarinterestgroup/", s, r =>
            r.Ok(r.Paged(r.User.Activities.Where(a => !s.LeftSimilarGroups.Contains((r.User.Id, a)))
                .Select(s.SimilarGroup).Where(g => g.Members.Count > 1).Select(s.GroupRow))));
    }

    static string OwnerName(Store s, Group g) => (s.Users[g.OwnerId].FirstName + " " + s.Users[g.OwnerId].LastName).Trim();

    static void GroupList(WebApplication app, Store s, string name, Func<User, Group, bool> filter) =>
        app.Api("GET", $"/api/{name}/", s, r =>
            r.Ok(r.Paged(s.Groups.Values.Where(g => filter(r.User, g)).OrderByDescending(g => g.Created).ThenByDescending(g => g.Id).Select(s.GroupRow))));

    /// <summary>A stored group the caller belongs to, or a similar-interest group by its id.</summary>
    static Group? Find(Store s, Req r)
    {
        var id = r.Id();
        if (id > Store.SimilarGroupBase && s.ActivityById.ContainsKey(id - Store.SimilarGroupBase))
            return s.SimilarGroup(id - Store.SimilarGroupBase);
        return s.Groups.TryGetValue(id, out var g) && (g.Members.Contains(r.User.Id) || g.OwnerId == r.User.Id) ? g : null;
    }

    /// <summary>
    /// Name (unique per owner and kind), members (the owner always in), interests, image (empty on
    /// update keeps the current one). Returns an error message or null.
    /// </summary>
    static string? Apply(Store s, Group g, Body b, bool create)
    {
        if (create || b.Has("name")) g.Name = b.Str("name")?.Trim() ?? "";
        if (g.Name.Length == 0) return "Name is required.";
        if (s.Groups.Values.Any(o => o.Id != g.Id && o.OwnerId == g.OwnerId && o.Type == g.Type && o.Name.Equals(g.Name, StringComparison.OrdinalIgnoreCase)))
            return "Group with same name already exists.";
        var image = b.Str("image")?.Trim();
        if (!string.IsNullOrEmpty(image)) g.Image = BackendAuth.ImageName(image);
        var members = b.Ids("groupusers", "user_id", "userid", "id");
        if (members != null || create)
        {
            members ??= new();
            if (members.Any(m => !s.Users.ContainsKey(m))) return "Unknown user in the member list.";
            g.Members = members.Where(m => m != g.OwnerId).Prepend(g.OwnerId).Distinct().ToList();
        }
        var interests = b.Ids("interests", "activity_id", "activity");
        if (interests != null)
        {
            if (interests.Any(i => !s.ActivityById.ContainsKey(i))) return "Unknown interest.";
            g.Activities = interests.Distinct().ToList();
        }
        return null;
    }
}
