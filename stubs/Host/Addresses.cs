// The stand-in platform's settings: every server the app calls is pointed at the stand-in server.
namespace ValleRo.Host
{
    public static class Addresses
    {
        public static void PointAt(string server)
        {
            server = server.TrimEnd('/');
            App.ServerUrl = server;
        }
    }
}
