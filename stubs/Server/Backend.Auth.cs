// Stand-in for the app's REST backend, part 1: app config, static pages, sign-up/in/out, social login,
// password reset and change, the user's profile, settings, interests, free time, user search and
// suggestions, contact us. Replies: HTTP 200 with {"status","message","response"} (see Api.cs).
using System.Text.RegularExpressions;

namespace ValleRo.Server;

public static class BackendAuth
{
    public const string Bucket = "vallero-media";
    public const string AccessKey = "AKIASTANDIN000000001";
    public const string SecretKey = "standinSecretKey0000000000000000000000000";

    static readonly Regex EmailRx = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    public static bool IsEmail(string? s) => s != null && EmailRx.IsMatch(s.Trim());
    static bool Alphanumeric(string p) => p.Any(char.IsLetter) && p.Any(char.IsDigit);

    static readonly Dictionary<string, string> Pages = new()
    {
        ["privacy"] = "<html><body><h1>Privacy Policy &amp; Terms of Use</h1><p>ValleRo keeps your profile, interests, events and groups to run the service. Your email and phone number are shown to other members only if you allow it in Settings.</p></body></html>",
        ["about"] = "<html><body><h1>About ValleRo</h1><p>ValleRo helps you find people who share your interests and meet them at events in your free time.</p></body></html>"
    };

    public static void Map(WebApplication app, Store s)
    {
        app.Api("GET", "/api/app-config/", s, r =>
        {
            var host = r.Http.Request.Scheme + "://" + r.Http.Request.Host;
            return r.Ok(new
            {
                aws_access_key = AccessKey, aws_secret_key = SecretKey, s3_region = "us-east-1",
                s3_bucket = Bucket, s3_host = host,
                images_path = new { user_profile = "profile", events = "events", groups = "groups", interests = "interests" }
            });
        }, Auth.Client, list: false);

        app.MapGet("/api/staicpagescontent/{page}", (string page) =>
            Pages.TryGetValue(page, out var html) ? Results.Content(html, "text/html") : Results.NotFound());

        app.Api("POST", "/api/checkemail/", s, r =>
        {
            var email = r.Body.Str("email");
            if (!IsEmail(email)) return r.Fail(111, "Enter a valid email address.");
            if (s.UserByEmail(email) != null) return r.Fail(111, "User with this email already exists.");
            return r.Ok(new { email = email!.Trim() });
        }, Auth.Client);

        app.Api("POST", "/api/signup/", s, r =>
        {
            var b = r.Body;
            var email = b.Str("email")?.Trim();
            var password = b.Str("password") ?? "";
            if (string.IsNullOrWhiteSpace(b.Str("firstname"))) return r.Fail(111, "First name is required.");
            if (!IsEmail(email)) return r.Fail(111, "Enter a valid email address.");
            if (s.UserByEmail(email) != null) return r.Fail(111, "User with this email already exists.");
            if (password.Length == 0 || password != b.Str("confirm_password")) return r.Fail(111, "Passwords do not match.");
            var u = new User
            {
                Id = s.NextId(), Email = email!, Password = password, Mobile = b.Str("mobile") ?? "", Platform = 0,
                FirstName = b.Str("firstname")!.Trim(), LastName = b.Str("lastname")?.Trim() ?? "", LastLogin = DateTime.UtcNow
            };
            Device(u, b);
            s.Users[u.Id] = u;
            return r.Ok(s.UserDetail(u, s.IssueToken(u.Id), false));
        }, Auth.Client);

        app.Api("POST", "/api/signin/", s, r =>
        {
            var u = s.UserByEmail(r.Body.Str("email"));
            if (u == null || u.Password.Length == 0 || u.Password != r.Body.Str("password"))
                return r.Fail(111, "Unable to log in with provided credentials.");
            Device(u, r.Body);
            u.LastLogin = DateTime.UtcNow;
            return r.Ok(s.UserDetail(u, s.IssueToken(u.Id)));
        }, Auth.Client);

        // registration_platform 1 Google, 2 Facebook, 3 Meetup; the provider's id finds the account.
        app.Api("POST", "/api/sociallogin/", s, r =>
        {
            var b = r.Body;
            var platform = b.Int("registration_platform") ?? 0;
            var key = platform switch { 1 => "google_id", 2 => "fb_id", 3 => "meetup_id", _ => null };
            var providerId = key == null ? null : b.Str(key);
            if (string.IsNullOrEmpty(providerId)) return r.Fail(111, "Unknown social account.");
            Func<User, string> idOf = platform switch { 1 => u => u.GoogleId, 2 => u => u.FbId, _ => u => u.MeetupId };
            var user = s.Users.Values.FirstOrDefault(u => u.Platform == platform && idOf(u) == providerId);
            var existing = user != null;
            if (user == null)
            {
                user = new User
                {
                    Id = s.NextId(), Platform = platform, FirstName = b.Str("firstname")?.Trim() ?? "",
                    LastName = b.Str("lastname")?.Trim() ?? "", Email = b.Str("email")?.Trim() ?? ""
                };
                if (platform == 1) user.GoogleId = providerId; else if (platform == 2) user.FbId = providerId; else user.MeetupId = providerId;
                s.Users[user.Id] = user;
            }
            Device(user, b);
            user.LastLogin = DateTime.UtcNow;
            return r.Ok(s.UserDetail(user, s.IssueToken(user.Id), existing));
        }, Auth.Client);

        // The 4-digit code would be emailed; it is printed here. The reply leaves it out: /api/verifytoken/ checks the code the user types.
        app.Api("POST", "/api/forgotpassword/", s, r =>
        {
            var u = s.UserByEmail(r.Body.Str("email"));
            if (u == null) return r.Fail(111, "No account is registered with this email.");
            var code = new ResetCode
            {
                Id = s.NextId(), UserId = u.Id, Code = Random.Shared.Next(0, 10000).ToString("D4"),
                Expires = DateTime.UtcNow.AddMinutes(15)
            };
            s.ResetCodes.Add(code);
            Console.WriteLine($"[email] to {u.Email}: your ValleRo password reset code is {code.Code}");
            return r.Ok(new
            {
                id = code.Id, user = u.Id,
                create_date = Json.Stamp(code.Created), expiration_date = Json.Stamp(code.Expires), update_date = Json.Stamp(code.Updated)
            });
        }, Auth.Client);

        // Read with a bare HttpClient: a non-2xx reply is what tells the app the code is wrong or expired.
        app.Api("PUT", "/api/verifytoken/", s, r =>
        {
            var code = LiveCode(s, r.Body.Int("user") ?? 0);
            if (code == null || code.Code != r.Body.Str("token"))
                return Json.Result(new { status = 111, message = "Invalid or expired token." }, 400);
            code.Verified = true;
            code.Updated = DateTime.UtcNow;
            return Json.Result(new { status = 200, message = "Token verified." });
        }, Auth.Client);

        app.Api("PUT", "/api/resetpassword/", s, r =>
        {
            var userId = r.Body.Int("user") ?? 0;
            var code = LiveCode(s, userId);
            if (code == null || !code.Verified) return r.Fail(400, "Password reset was not verified.");
            var password = r.Body.Str("password") ?? "";
            if (password != r.Body.Str("confirm_password") || !Alphanumeric(password))
                return r.Fail(111, "Password should be alphanumeric.");
            s.Users[userId].Password = password;
            code.Used = true;
            return r.Ok(new { status = 200, message = "Password reset." });
        }, Auth.Client);

        app.Api("PUT", "/api/password_change/", s, r =>
        {
            var me = r.User;
            if (me.Password.Length == 0 || me.Password != r.Body.Str("oldpassword")) return r.Fail(111, "Old password does not match.");
            var password = r.Body.Str("newpassword") ?? "";
            if (!Alphanumeric(password)) return r.Fail(111, "Password should be alphanumeric.");
            me.Password = password;
            return r.Ok(new { details = "Password has been updated." });
        });

        // The reply is read as ServiceResponse<string>.
        app.Api("PUT", "/api/signout/", s, r =>
        {
            s.Tokens.Remove(Store.Bearer(r.Http.Request));
            return r.Ok("Signed out.");
        });

        app.Api("GET", "/api/detailsuser/", s, r => r.Ok(new[] { s.UserDetail(r.User) }));

        // Profile, location, notification and display settings: only the keys sent change.
        app.Api("PUT", "/api/updateuser/", s, r =>
        {
            var (me, b) = (r.User, r.Body);
            if (b.Has("firstname")) me.FirstName = b.Str("firstname")!.Trim();
            if (b.Has("lastname")) me.LastName = b.Str("lastname")!.Trim();
            if (b.Has("mobile")) me.Mobile = b.Str("mobile")!.Trim();
            if (b.Has("city")) me.City = b.Str("city")!.Trim();
            if (b.Has("state")) me.State = b.Str("state")!.Trim();
            if (b.Has("country")) me.Country = b.Str("country")!.Trim();
            if (b.Has("image")) me.Image = ImageName(b.Str("image")!);
            if (b.Bool("notification_status") is bool n) me.Notifications = n;
            if (b.Bool("is_email_display") is bool e) me.ShowEmail = e;
            if (b.Bool("is_mobile_display") is bool m) me.ShowMobile = m;
            return r.Ok(s.UserDetail(me));
        });

        app.Api("GET", "/api/getinterests/", s, r => r.Ok(s.Catalogue.Select(c => new
        {
            c.id, c.title, c.description, c.image, is_active = true,
            interest_activity = c.activities.Select(a => s.ActivityJson(a.id)).ToList()
        })), Auth.Client);

        app.Api("GET", "/api/getuserinterests/", s, r => r.Ok(s.Activities(r.User.Activities)));

        app.Api("POST", "/api/setuserinterests/", s, r =>
        {
            var ids = r.Body.Ids("interests", "activity", "activity_id") ?? new();
            if (ids.Count == 0 || s.ValidActivities(ids).Count != ids.Distinct().Count()) return r.Fail(111, "Select at least one interest, from the list.");
            ids = ids.Distinct().ToList();
            r.User.Activities = ids;
            return r.Ok(ids.Select(a => new { user = r.User.Id, activity = a }));
        }, list: true);

        app.Api("POST", "/api/setfreetime/", s, r => SetFreeTime(s, r));
        app.Api("PUT", "/api/updatefreetime/", s, r => SetFreeTime(s, r));

        app.Api("GET", "/api/searchuser/", s, r =>
        {
            var term = r.Query("search_term").Trim();
            var found = term.Length == 0 ? Enumerable.Empty<User>() : s.Users.Values.Where(u => u.Id != r.User.Id &&
                ((u.FirstName + " " + u.LastName).Contains(term, StringComparison.OrdinalIgnoreCase)
                 || u.Email.Contains(term, StringComparison.OrdinalIgnoreCase)));
            return r.Ok(r.Paged(found.OrderBy(u => u.FirstName).ThenBy(u => u.Id).Select(s.UserRow)));
        });

        // Users sharing the most interests with the caller first.
        app.Api("GET", "/api/suggestedusers/", s, r =>
        {
            var mine = r.User.Activities;
            var found = s.Users.Values.Where(u => u.Id != r.User.Id)
                .Select(u => (u, shared: u.Activities.Count(mine.Contains))).Where(x => x.shared > 0)
                .OrderByDescending(x => x.shared).ThenBy(x => x.u.Id).Select(x => s.UserRow(x.u));
            return r.Ok(r.Paged(found));
        });

        app.Api("POST", "/api/contactus/", s, r =>
        {
            var (name, email, message) = (r.Body.Str("name"), r.Body.Str("email"), r.Body.Str("message"));
            if (string.IsNullOrWhiteSpace(name) || !IsEmail(email) || string.IsNullOrWhiteSpace(message))
                return r.Fail(111, "Name, a valid email and a message are required.");
            var id = s.NextId();
            Console.WriteLine($"[contact us #{id}] from {name} <{email}> (user {r.User.Id}): {message}");
            return r.Ok(new { id, name, email, message });
        });
    }

    static void Device(User u, Body b)
    {
        u.DeviceId = b.Str("device_id") ?? u.DeviceId;
        u.DeviceToken = b.Str("device_token") ?? u.DeviceToken;
        u.DeviceType = b.Int("device_type") ?? u.DeviceType;
    }

    /// <summary>The newest unused, unexpired reset code of a user.</summary>
    static ResetCode? LiveCode(Store s, int userId) =>
        s.ResetCodes.LastOrDefault(c => c.UserId == userId && !c.Used && c.Expires > DateTime.UtcNow);

    /// <summary>Stored image names are bare ("abc1234.png"); a full URL of ours is cut to its name.</summary>
    public static string ImageName(string image) => image.Contains("://") ? image[(image.LastIndexOf('/') + 1)..] : image.Trim();

    /// <summary>The user's single free-time slot, created or replaced.</summary>
    static IResult SetFreeTime(Store s, Req r)
    {
        var start = Json.Offset(r.Body.Str("start_date_time"));
        var end = Json.Offset(r.Body.Str("end_date_time"));
        if (start == null || end == null) return r.Fail(111, "Start and end date/time are required.");
        if (end <= start) return r.Fail(111, "End time must be after start time.");
        var me = r.User;
        var ids = r.Body.Ids("interests", "activity_id", "activity") ?? new();
        if (s.ValidActivities(ids).Count != ids.Distinct().Count()) return r.Fail(111, "Unknown interest.");
        me.FreeTime ??= new FreeTime { Id = s.NextId() };
        me.FreeTime.Start = start.Value.UtcDateTime;
        me.FreeTime.End = end.Value.UtcDateTime;
        me.FreeTime.Activities = ids.Distinct().ToList();
        return r.Ok(s.FreeTimeJson(me, me.FreeTime));
    }
}
