/*
 * Declares a single call that returns a string identifying the device.
 */
namespace ValleRo
{
    public interface IDeviceIdentifier
    {
        string GetIdentifier();
    }
}
