// The stand-in platform's settings: every server the app calls is pointed at the stand-in server.
namespace ValleRo.Host
{
    public static class Addresses
    {
        public static void PointAt(string server)
        {
            server = server.TrimEnd('/');
            App.ServerUrl = server;
            CommonService.GoogleApiUrl = server;
            CommonService.MeetupApiUrl = server;
            CommonService.FacebookApiUrl = server;
            NexmoManager.BaseUrl = server;
            PlacesService.BaseUrl = server;
            // The real AWS SDK sends the picture uploads wherever this names.
            if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3")))
                System.Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", server);
        }
    }
}
