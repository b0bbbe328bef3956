/*
 * Supplies location to the shared code in two ways. Foreground tracking creates a fused location
 * client and a callback, requests updates every 30 seconds on the main looper, and raises
 * LocationUpdated with the most accurate fix of each batch. Stopping removes the callback held at
 * that time. Background tracking builds one Google API client and, once it connects, hands it to
 * LocationUpdater, which gets results through a broadcast. RequestLocation relies on the client
 * created by a foreground start.
 */
using System;
using System.Linq;
using Android.App;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Xamarin.Forms;
using Application = Android.App.Application;
using Crowd.Alerting.Droid.Helpers;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Crowd.Alerting.Droid.Helpers.LocationManagerAndroid))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class LocationManagerAndroid : Crowd.Alerting.Interface.ILocationManager
    {

        /// <summary>
        /// Replaced on every start. Stopping and RequestLocation act on whichever client the last
        /// start created.
        /// </summary>
        private FusedLocationProviderClient fusedLocationClient;
        private Android.Gms.Common.Apis.GoogleApiClient mGoogleApiClient;
        private LocationCallback trackingCallback;
        
        public event EventHandler<Interface.LocationResult> LocationUpdated;

        public void StartStopTracking(bool startTracking)
        {

            if (startTracking)
            {
                // Create client
                fusedLocationClient = LocationServices.GetFusedLocationProviderClient(Application.Context);

                trackingCallback = new LocationCallback();
                trackingCallback.LocationResult += TrackingCallback_LocationResult;

                var locationRequest = new Android.Gms.Location.LocationRequest();
                // 100 is the fused provider's high-accuracy priority value. With a displacement of
                // 0, updates come on the interval whether or not the device has moved.
                locationRequest.SetPriority(100);
                locationRequest.SetSmallestDisplacement(0);
                locationRequest.SetInterval(30000);

                fusedLocationClient.RequestLocationUpdates(locationRequest, trackingCallback, Looper.MainLooper);

            }
            else
            {
                // A stop before any start does nothing, because both fields are still null.
                if (fusedLocationClient != null && trackingCallback != null)
                    fusedLocationClient.RemoveLocationUpdates(trackingCallback);
            }
		}

		public void RequestLocation()
		{
			fusedLocationClient.FlushLocations();
		}

        private void TrackingCallback_LocationResult(object sender, LocationCallbackResultEventArgs e)
        {
            // One delivery can hold several fixes. Accuracy is a radius in metres, so an ascending
            // sort picks the tightest fix: a 12 m fix is chosen over a 40 m one.
            if (e.Result.Locations != null && e.Result.Locations.Any())
            {
				var location = e.Result.Locations.OrderBy(x => x.Accuracy).FirstOrDefault();
                if (location != null)
                {
					var lr = new Interface.LocationResult();
					lr.Latitude = location.Latitude;
					lr.Longitude = location.Longitude;

					// Invoke is called on the event directly, so a subscriber must be attached
					// before the first batch arrives.
					LocationUpdated.Invoke(this, lr); 
                }

            }
        }

        public void StartStopTrackingBackground()
        {
            BuildGoogleApiClient();
        }

        private void BuildGoogleApiClient()
        {
            try
            {
                // The client is built only once. Later calls return here, so they neither rebuild
                // nor reconnect it.
                if (mGoogleApiClient != null)
                    return;

                mGoogleApiClient = new GoogleApiClient.Builder(Application.Context)
                 .AddConnectionCallbacks(ApiClientConnected, ApiClientError)
                 .AddApi(LocationServices.API)
                 .Build();
                mGoogleApiClient.Connect();
            }
            catch (Exception x)
            {
            }
        }

        void Unresolved(Android.Gms.Common.ConnectionResult obj)
        {
        }

        void ApiClientError(int obj)
        {
        }

        /// <summary>
        /// Each successful connection creates a new LocationUpdater, which registers the background
        /// request that delivers fixes by broadcast.
        /// </summary>
        void ApiClientConnected(Bundle obj)
        {
            try
            {
                new LocationUpdater().StartStopTracking(mGoogleApiClient);
            }
            catch (Exception x)
            {
            }
        }
    }
}
