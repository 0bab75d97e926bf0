// Starts the stand-ins for every server the app calls, on one address (default http://127.0.0.1:5080):
// the app's REST backend (Backend.*.cs, OAuthToken.cs), Nexmo Verify (Nexmo.cs), Google Places and
// Geocoding (GooglePlaces.cs), the social providers' profile calls (SocialProfiles.cs), S3 (S3.cs) and
// the blob storage of sign-out (BlobStorage.cs). All state is in memory and lost on exit.
using ValleRo.Server;

var builder = WebApplication.CreateBuilder(args);
if (!args.Any(a => a.StartsWith("--urls")) && Environment.GetEnvironmentVariable("ASPNETCORE_URLS") == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var app = builder.Build();
var dataDir = Path.Combine(AppContext.BaseDirectory, "Data");
var store = new Store(Path.Combine(dataDir, "interests.json"));

OAuthToken.Map(app, store);
BackendAuth.Map(app, store);
BackendEvents.Map(app, store);
BackendGroups.Map(app, store);
BackendNotifications.Map(app, store);
Nexmo.Map(app);
GooglePlaces.Map(app, Path.Combine(dataDir, "places.json"));
SocialProfiles.Map(app);
S3.Map(app);
BlobStorage.Map(app);

app.Run();
