// Stand-in for the social sign-in providers' profile calls made after OAuth: Google's
// /oauth2/v2/userinfo and Meetup's /members/self (Bearer token), Facebook's /me?fields=id,name
// (access_token in the query). Plain: the profile is derived from the access token, so one token
// is always one and the same person.
using System.Security.Cryptography;
using System.Text;

namespace ValleRo.Server;

public static class SocialProfiles
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/oauth2/v2/userinfo", (HttpRequest q) =>
            Profile(Store.Bearer(q), "Google", (id, name, first, last) =>
                new { id, name, given_name = first, family_name = last, email = $"g{id[..8]}@gmail.example", verified_email = true, picture = "" }));

        app.MapGet("/members/self", (HttpRequest q) =>
            Profile(Store.Bearer(q), "Meetup", (id, name, first, last) =>
                new { id = long.Parse(id[..9]), name }));

        app.MapGet("/me", (HttpRequest q) =>
            Profile(q.Query["access_token"].ToString(), "Facebook", (id, name, first, last) => new { id, name }));
    }

    static IResult Profile(string token, string provider, Func<string, string, string, string, object> shape)
    {
        if (string.IsNullOrWhiteSpace(token))
            return Json.Result(new { error = new { message = "An active access token must be used.", code = 401 } }, 401);
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(provider + ":" + token));
        var id = "1" + string.Concat(hash.Take(20).Select(b => (b % 10).ToString()));
        var last = "User" + id[^4..];
        return Json.Result(shape(id, provider + " " + last, provider, last));
    }
}
