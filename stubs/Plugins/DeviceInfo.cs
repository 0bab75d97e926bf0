// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo): not the real library; a fixed device id.
namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoStandIn();

        class DeviceInfoStandIn : IDeviceInfo
        {
            public string Id => "vallero-standin-device";
        }
    }
}
