// Stand-in for Nexmo's Verify API (api.nexmo.com): POST /verify/json sends a 4-digit PIN (printed on this
// console instead of an SMS) and returns a request_id; POST /verify/check/json checks it. Form fields as
// Nexmo takes them; statuses are strings as Nexmo sends them ("0" ok, "3" bad number, "6" unknown request,
// "16" wrong code, "17" expired or too many wrong codes).
using System.Collections.Concurrent;

namespace ValleRo.Server;

public static class Nexmo
{
    sealed class Pending
    {
        public string Number = "", Pin = "";
        public DateTime Expires;
        public int Wrong;
    }

    static readonly ConcurrentDictionary<string, Pending> Requests = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/verify/json", async (HttpContext http) =>
        {
            var b = await Body.Read(http.Request);
            if (string.IsNullOrEmpty(b.Str("api_key")) || string.IsNullOrEmpty(b.Str("api_secret")) || string.IsNullOrEmpty(b.Str("brand")))
                return Reply("2", null, "Missing api_key, api_secret or brand");
            var number = b.Str("number") ?? "";
            if (number.Length < 7 || number.Length > 15 || !number.All(char.IsDigit))
                return Reply("3", null, "Invalid value for param: number");
            foreach (var old in Requests.Where(kv => kv.Value.Number == number))
                Requests.TryRemove(old.Key, out _); // a new send replaces the number's pending PIN
            var id = Store.NewSecret()[..32];
            var pending = new Pending { Number = number, Pin = Random.Shared.Next(0, 10000).ToString("D4"), Expires = DateTime.UtcNow.AddMinutes(5) };
            Requests[id] = pending;
            Console.WriteLine($"[sms] to +{number}: Your {b.Str("brand")} PIN is {pending.Pin} (request {id})");
            return Reply("0", id, null);
        });

        app.MapPost("/verify/check/json", async (HttpContext http) =>
        {
            var b = await Body.Read(http.Request);
            var id = b.Str("request_id") ?? "";
            if (!Requests.TryGetValue(id, out var p))
                return Reply("6", id, "The Nexmo platform was unable to process this message: request not found");
            if (p.Expires < DateTime.UtcNow || p.Wrong >= 3)
            {
                Requests.TryRemove(id, out _);
                return Reply("17", id, "The code provided does not match the expected value too many times, or it has expired");
            }
            if (p.Pin != b.Str("code"))
            {
                p.Wrong++;
                return Reply("16", id, "The code provided does not match the expected value");
            }
            Requests.TryRemove(id, out _);
            return Json.Result(new { request_id = id, event_id = Store.NewSecret()[..16], status = "0" });
        });
    }

    static IResult Reply(string status, string? requestId, string? error) =>
        Json.Result(error == null ? new { request_id = requestId, status } : (object)new { request_id = requestId ?? "", status, error_text = error });
}
