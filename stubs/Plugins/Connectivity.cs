// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): not the real library; always connected.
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
        public bool IsConnected => true;
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityStandIn();
    }
}
