using System;
using System.Threading.Tasks;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Request;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// Tracks the phone's position through the platform's ILocationManager: every position that
    /// arrives is stored in the settings and, for a logged-in user, sent to the server with its
    /// address.
    /// </summary>
    public static class GPSUtility
    {
        /// <summary>
        /// iOS: position updates come through the location manager's LocationUpdated event.
        /// </summary>
        public static void StartListenerTrackPosition()
        {
            var locationManager = DependencyService.Get<ILocationManager>();
            if (locationManager == null)
                return;

            locationManager.LocationUpdated += (sender, e) =>
            {
                if (e != null)
                    SetUpdatePositionLocatorUpdatater(e.Latitude, e.Longitude);
            };
            locationManager.StartStopTracking(true);
        }

        /// <summary>
        /// Android: starts the background updates, which the platform delivers to
        /// SetUpdatePositionLocatorUpdatater. Off when the user turned background GPS off.
        /// </summary>
        public static void StartListenerTrackPositionAndroid()
        {
            if (!Settings.BackgroundGPS)
                return;

            DependencyService.Get<ILocationManager>()?.StartStopTrackingBackground();
        }

        /// <summary>
        /// Refreshes Settings.LastValidLatitude/Longitude with a fresh fix.
        /// </summary>
        public static async Task SetCurrentLocation()
        {
            await GPSHelper.GetPhonePosition(true, false);
        }

        /// <summary>
        /// The address of a position given as text; null when it cannot be geocoded.
        /// </summary>
        public static Task<ServiceRequest_AddressGeoloc> GetServicePositionAddressFromPos(string LAT, string LON)
        {
            return new BaseViewModel().GetTripPositionAddress(LAT, LON);
        }

        /// <summary>
        /// A position from the platform's tracking: stored as the last valid one and, for a
        /// logged-in user, sent to the server with its address (GPSHelper's own path).
        /// </summary>
        public static async void SetUpdatePositionLocatorUpdatater(double lat, double lon)
        {
            // A latitude of exactly zero is no fix, as on the foreground path.
            if (lat == 0)
                return;
            try
            {
                Settings.LastValidLatitude = lat;
                Settings.LastValidLongitude = lon;
                await GPSHelper.SetUserPositionOnPositionChange(new Plugin.Geolocator.Abstractions.Position(lat, lon), true);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }
    }
}
