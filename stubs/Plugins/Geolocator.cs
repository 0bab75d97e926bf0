// Stand-in for Plugin.Geolocator (Xam.Plugin.Geolocator): not the real library; the position comes from
// env VALLERO_POSITION ("lat,lng"), default 40.7128,-74.0060.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new GeolocatorStandIn();

        class GeolocatorStandIn : IGeolocator
        {
            public bool IsGeolocationEnabled => true;

            /// <summary>
            /// timeout is ignored and the position is ready at once, while the plugin waits for a
            /// location fix within it.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null)
            {
                double lat = 40.7128, lng = -74.0060;
                var parts = (Environment.GetEnvironmentVariable("VALLERO_POSITION") ?? "").Split(',');
                if (parts.Length == 2
                    && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var a)
                    && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var b))
                {
                    lat = a; lng = b;
                }
                return Task.FromResult(new Position { Latitude = lat, Longitude = lng });
            }
        }
    }
}
