// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): not the real library; always connected unless a test says otherwise.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public class ConnectivityStandIn : IConnectivity
    {
        // Settable so tests can simulate no network.
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityStandIn();
    }
}
