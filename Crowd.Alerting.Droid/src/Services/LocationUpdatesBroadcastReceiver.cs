/*
 * Delivers background location to the shared GPSUtility. LocationUpdater asks the fused provider
 * for high-accuracy updates every 25 minutes, batched for up to 75 minutes, and has them delivered
 * as a broadcast to LocationUpdatesBroadcastReceiver. The receiver extracts the result and passes
 * the first fix's latitude and longitude to SetUpdatePositionLocatorUpdatater.
 * FusedLocationProviderCallback does the same for callback-based requests and logs changes in
 * availability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.Util;
using Crowd.Alerting.Helpers;
using Device = Xamarin.Forms.Device;
using Location = Android.Locations.Location;

namespace Crowd.Alerting.Droid.Services
{
    /// <summary>
    /// The boot broadcast also reaches OnReceive, but only intents with the ACTION_PROCESS_UPDATES
    /// action are processed.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false, DirectBootAware = true, Name = "crowd.alerting.droid.services.LocationUpdatesBroadcastReceiver")]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" }, Priority = 1000)]
    public class LocationUpdatesBroadcastReceiver : BroadcastReceiver
    {
        static string TAG = "LUBroadcastReceiver";
        public static string ACTION_PROCESS_UPDATES = "crowd.alerting.droid.services.LocationUpdatesBroadcastReceiver.ACTION_PROCESS_UPDATES";
        private NotificationManager mNotificationManager;

        public override void OnReceive(Context context, Intent intent)
        {
            Log.Info("IXRANO", "IXRANO Received something");

            if (intent != null)
            {
                var action = intent.Action;
                // Only broadcasts sent through the PendingIntent from GetPendingIntent carry this
                // action.
                if (ACTION_PROCESS_UPDATES == action)
                {
                    // ExtractResult returns null when the intent holds no location result, and
                    // such an intent is ignored.
                    var result = LocationResult.ExtractResult(intent);
                    if (result != null)
                    {
                        IList<Location> locations = result.Locations.ToList();
                        if (locations != null && locations.Any())
                        {
                            try
                            {
                                // Only the first fix in the batch is forwarded. Exceptions from
                                // GPSUtility are swallowed, so a failure there never escapes the
                                // receiver.
                                GPSUtility.SetUpdatePositionLocatorUpdatater(locations.FirstOrDefault().Latitude,
                                    locations.FirstOrDefault().Longitude);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
        }
    }

    public class LocationUpdater
    {
        public event EventHandler<Interface.LocationResult> LocationUpdated;

        /// <summary>
        /// Values are in milliseconds. 1500000 is 25 minutes. The fastest interval, 750000 (12.5
        /// minutes), lets fixes arrive sooner when other apps request location. The maximum wait,
        /// 4500000 (75 minutes), lets up to three intervals be batched into one delivery.
        /// </summary>
        static long UPDATE_INTERVAL = 1500000;
        static long FASTEST_UPDATE_INTERVAL = UPDATE_INTERVAL / 2;
        static long MAX_WAIT_TIME = UPDATE_INTERVAL * 3;

        private LocationRequest mLocationRequest;
        private Android.Gms.Common.Apis.GoogleApiClient mGoogleApiClient;
        private FusedLocationProviderClient fusedLocationClient;


        /// <summary>
        /// Needs a current activity from CrossCurrentActivity, because the fused client is bound to
        /// it. Exceptions thrown while building or sending the request are logged, not rethrown.
        /// </summary>
        public void StartStopTracking(Android.Gms.Common.Apis.GoogleApiClient action)
        {
            try
            {
                LocationRequest locationRequest = new LocationRequest()
                    .SetPriority(LocationRequest.PriorityHighAccuracy)
                    .SetInterval(UPDATE_INTERVAL)
                    .SetFastestInterval(FASTEST_UPDATE_INTERVAL)
                    .SetMaxWaitTime(MAX_WAIT_TIME);

                var task = LocationServices.GetFusedLocationProviderClient(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity).
                    RequestLocationUpdatesAsync(locationRequest, GetPendingIntent());

            }
            catch (Exception x)
            {
                Log.Debug("StartStopTracking", x.Message);
            }
        }

        PendingIntent GetPendingIntent()
        {
            Intent intent = new Intent(Android.App.Application.Context,
                Java.Lang.Class.FromType(typeof(LocationUpdatesBroadcastReceiver)));
            intent.SetAction(LocationUpdatesBroadcastReceiver.ACTION_PROCESS_UPDATES);

            // Request code 0 with UpdateCurrent gives every call the same PendingIntent. A later
            // registration therefore replaces the earlier request instead of adding a second one.
            return PendingIntent.GetBroadcast(Android.App.Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent);
        }
    }

    public class FusedLocationProviderCallback : LocationCallback
    {
    
        public FusedLocationProviderCallback()
        {
            
        }

        public override void OnLocationAvailability(LocationAvailability locationAvailability)
        {
            Log.Debug("FusedLocationProviderSample", "IsLocationAvailable: {0}", locationAvailability.IsLocationAvailable);
        }

        /// <summary>
        /// An empty batch is ignored. Otherwise the first fix goes to GPSUtility, as in the
        /// receiver.
        /// </summary>
        public override void OnLocationResult(LocationResult result)
        {
            if (result.Locations.Any())
            {
                Log.Info("IXRANO", "IXRANO Log position");

                IList<Location> locations = result.Locations.ToList();
                if (locations != null && locations.Any())
                {
                    try
                    {
                        GPSUtility.SetUpdatePositionLocatorUpdatater(locations.FirstOrDefault().Latitude,
                            locations.FirstOrDefault().Longitude);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }
    }
}
