// Stand-in for the app backend's OAuth2 token endpoint, POST /api/o/token/ (MainServices.GetToken):
// a password grant in form fields. A registered user's email and password give that user's token;
// otherwise the client credentials give an app token (signs nobody in, opens the pre-sign-in calls).
namespace ValleRo.Server;

public static class OAuthToken
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/api/o/token/", async (HttpContext http) =>
        {
            var b = await Body.Read(http.Request);
            if (b.Str("grant_type") != "password")
                return Json.Result(new { error = "unsupported_grant_type" }, 400);
            if (string.IsNullOrEmpty(b.Str("client_id")) || string.IsNullOrEmpty(b.Str("client_secret"))
                || string.IsNullOrEmpty(b.Str("username")) || string.IsNullOrEmpty(b.Str("password")))
                return Json.Result(new { error = "invalid_client" }, 401);
            lock (store)
            {
                var user = store.UserByEmail(b.Str("username"));
                if (user != null && user.Password != b.Str("password"))
                    return Json.Result(new { error = "invalid_grant", error_description = "Invalid credentials given." }, 401);
                return Json.Result(new
                {
                    access_token = store.IssueToken(user?.Id ?? 0),
                    token_type = "Bearer",
                    expires_in = 36000,
                    refresh_token = Store.NewSecret(),
                    scope = "read write"
                });
            }
        });
    }
}
