// Stand-in for Plugin.Geolocator (Xam.Plugin.Geolocator), not served: the device's position comes from
// DeviceState; reverse geocoding goes to CrossGeolocator.ReverseGeocoder, which the host sets.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Stubs.Device;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Address
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string Locality { get; set; }
        public string SubLocality { get; set; }
        public string AdminArea { get; set; }
        public string SubAdminArea { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        public string FeatureName { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<Position> GetLastKnownLocationAsync();
        Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> implementation = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

        public static bool IsSupported => true;

        public static IGeolocator Current => implementation.Value;

        /// <summary>
        /// The geocoder of the device (latitude, longitude -> addresses); the phone host points it at
        /// the server's gazetteer. Unset, no address is found.
        /// </summary>
        public static Func<double, double, Task<IEnumerable<Address>>> ReverseGeocoder { get; set; }
    }

    class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        // Nothing starts a listener here (StartListeningAsync is not part of this stand-in).
        public bool IsListening => false;

        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => true;

        public Task<Position> GetLastKnownLocationAsync()
        {
            return Task.FromResult(CurrentFix());
        }

        /// <summary>Answers the device's fix; without one, waits for the first fix until the timeout (then cancelled).</summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var fix = CurrentFix();
            if (fix != null)
                return fix;

            var tcs = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
            Action<double, double> onFix = (lat, lon) => tcs.TrySetResult(new Position(lat, lon));
            DeviceState.LocationChanged += onFix;
            try
            {
                fix = CurrentFix();
                if (fix != null)
                    return fix;
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token ?? CancellationToken.None))
                {
                    if (timeout.HasValue)
                        cts.CancelAfter(timeout.Value);
                    using (cts.Token.Register(() => tcs.TrySetCanceled()))
                        return await tcs.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                DeviceState.LocationChanged -= onFix;
            }
        }

        public async Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
        {
            var geocoder = CrossGeolocator.ReverseGeocoder;
            if (geocoder == null)
                return new List<Address>();
            return await geocoder(position.Latitude, position.Longitude).ConfigureAwait(false) ?? new List<Address>();
        }

        static Position CurrentFix()
        {
            double? lat = DeviceState.Latitude, lon = DeviceState.Longitude;
            return lat.HasValue && lon.HasValue ? new Position(lat.Value, lon.Value) : null;
        }
    }
}
