// Stand-in for Google Play services (Android.Gms.Location, Android.Gms.Common[.Apis]), Android.Locations,
// Firebase Cloud Messaging (Firebase.Messaging) and Plugin.CurrentActivity as the Android head uses them.
// The fused location provider is fed by the phone's position (Stubs.Device.DeviceState.SetLocation): each new
// position goes to every registered LocationCallback (on its looper: the UI thread) and every registered
// PendingIntent (a broadcast carrying the LocationResult).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
    public class Location
    {
        public Location(string provider) { Provider = provider; }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
        public long Time { get; set; }
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public int ErrorCode { get; set; }
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api
    {
        public string Name { get; }
        public Api(string name) { Name = name; }
    }

    /// <summary>Connects asynchronously (on the UI thread) and then calls the connected callbacks.</summary>
    public class GoogleApiClient
    {
        readonly List<Action<Bundle>> connected = new List<Action<Bundle>>();

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            AndroidDevice.RunOnUiThread(() =>
            {
                if (IsConnected) return;
                IsConnected = true;
                foreach (var callback in connected) callback(null);
            });
        }

        public class Builder
        {
            readonly GoogleApiClient client = new GoogleApiClient();

            public Builder(Context context) { }

            public Builder AddConnectionCallbacks(Action<Bundle> onConnected, Action<int> onConnectionSuspended)
            {
                client.connected.Add(onConnected);
                return this;
            }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => client;
        }
    }
}

namespace Android.Gms.Location
{
    using Location = Android.Locations.Location;

    public class LocationRequest
    {
        public const int PriorityHighAccuracy = 100;

        public int Priority { get; private set; } = 102;
        public long Interval { get; private set; } = 3600000;
        public long FastestInterval { get; private set; }
        public long MaxWaitTime { get; private set; }
        public float SmallestDisplacement { get; private set; }

        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
        public LocationRequest SetMaxWaitTime(long millis) { MaxWaitTime = millis; return this; }
        public LocationRequest SetSmallestDisplacement(float meters) { SmallestDisplacement = meters; return this; }
    }

    public class LocationResult
    {
        const string ExtraKey = "com.google.android.gms.location.EXTRA_LOCATION_RESULT";

        LocationResult(IList<Location> locations) { Locations = locations; }

        public IList<Location> Locations { get; }

        public static LocationResult Create(IList<Location> locations) => new LocationResult(locations);

        /// <summary>The result carried by a location broadcast, or null.</summary>
        public static LocationResult ExtractResult(Intent intent) => intent?.Extras.Get(ExtraKey) as LocationResult;

        internal Bundle AsExtras()
        {
            var extras = new Bundle();
            extras.Put(ExtraKey, this);
            return extras;
        }
    }

    public class LocationAvailability
    {
        public bool IsLocationAvailable { get; internal set; }
    }

    public class LocationCallbackResultEventArgs : EventArgs
    {
        public LocationCallbackResultEventArgs(LocationResult result) { Result = result; }
        public LocationResult Result { get; }
    }

    public class LocationCallbackAvailabilityEventArgs : EventArgs
    {
        public LocationCallbackAvailabilityEventArgs(LocationAvailability availability) { Availability = availability; }
        public LocationAvailability Availability { get; }
    }

    public class LocationCallback
    {
        public event EventHandler<LocationCallbackResultEventArgs> LocationResult;
        public event EventHandler<LocationCallbackAvailabilityEventArgs> LocationAvailability;

        public virtual void OnLocationResult(LocationResult result) => LocationResult?.Invoke(this, new LocationCallbackResultEventArgs(result));
        public virtual void OnLocationAvailability(LocationAvailability availability) => LocationAvailability?.Invoke(this, new LocationCallbackAvailabilityEventArgs(availability));
    }

    public static class LocationServices
    {
        public static Android.Gms.Common.Apis.Api API { get; } = new Android.Gms.Common.Apis.Api("LocationServices.API");

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => new FusedLocationProviderClient();
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Activity activity) => new FusedLocationProviderClient();
    }

    /// <summary>
    /// The fused provider. Registrations are device-wide (as in the Play services process): a callback or
    /// PendingIntent registered again replaces its earlier request. A registration gets the last known position
    /// at once (if any) and then every new one.
    /// </summary>
    public class FusedLocationProviderClient
    {
        static readonly object sync = new object();
        static readonly Dictionary<LocationCallback, LocationRequest> callbacks = new Dictionary<LocationCallback, LocationRequest>();
        static readonly Dictionary<PendingIntent, LocationRequest> intents = new Dictionary<PendingIntent, LocationRequest>();

        static FusedLocationProviderClient()
        {
            Stubs.Device.DeviceState.LocationChanged += (lat, lon) =>
            {
                List<LocationCallback> toCallbacks;
                List<PendingIntent> toIntents;
                lock (sync) { toCallbacks = callbacks.Keys.ToList(); toIntents = intents.Keys.ToList(); }
                Deliver(Fix(lat, lon), toCallbacks, toIntents);
            };
        }

        public Task RequestLocationUpdates(LocationRequest request, LocationCallback callback, Looper looper)
        {
            lock (sync) callbacks[callback] = request;
            DeliverLastKnown(new List<LocationCallback> { callback }, new List<PendingIntent>());
            return Task.CompletedTask;
        }

        public Task RequestLocationUpdatesAsync(LocationRequest request, PendingIntent callbackIntent)
        {
            lock (sync) intents[callbackIntent] = request;
            DeliverLastKnown(new List<LocationCallback>(), new List<PendingIntent> { callbackIntent });
            return Task.CompletedTask;
        }

        public Task RemoveLocationUpdates(LocationCallback callback)
        {
            lock (sync) callbacks.Remove(callback);
            return Task.CompletedTask;
        }

        /// <summary>Fixes are delivered as they come (no batching), so there is nothing to flush.</summary>
        public Task FlushLocations() => Task.CompletedTask;

        internal static void Reset()
        {
            lock (sync) { callbacks.Clear(); intents.Clear(); }
        }

        static Location Fix(double lat, double lon) =>
            new Location("fused") { Latitude = lat, Longitude = lon, Accuracy = 5f, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };

        static void DeliverLastKnown(List<LocationCallback> toCallbacks, List<PendingIntent> toIntents)
        {
            var lat = Stubs.Device.DeviceState.Latitude;
            var lon = Stubs.Device.DeviceState.Longitude;
            if (lat.HasValue && lon.HasValue)
                Deliver(Fix(lat.Value, lon.Value), toCallbacks, toIntents);
        }

        static void Deliver(Location fix, List<LocationCallback> toCallbacks, List<PendingIntent> toIntents)
        {
            var result = LocationResult.Create(new List<Location> { fix });
            foreach (var callback in toCallbacks)
                AndroidDevice.RunOnUiThread(() =>
                {
                    bool registered;
                    lock (sync) registered = callbacks.ContainsKey(callback);
                    if (registered) callback.OnLocationResult(result);
                });
            foreach (var intent in toIntents)
                AndroidDevice.RunOnUiThread(() => intent.Send(result.AsExtras()));
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = new Dictionary<string, string>(data); }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>AndroidDevice.DeliverPush and the first launch call into the app's subclass.</summary>
    public class FirebaseMessagingService : Service
    {
        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        static readonly CurrentActivityImplementation current = new CurrentActivityImplementation();
        public static ICurrentActivity Current => current;
    }

    /// <summary>Follows the activity the device shows once initialised.</summary>
    class CurrentActivityImplementation : ICurrentActivity
    {
        Activity activity;
        bool initialized;

        public Activity Activity
        {
            get => initialized ? AndroidDevice.CurrentActivity ?? activity : activity;
            set => activity = value;
        }

        public void Init(Activity activity, Bundle bundle)
        {
            this.activity = activity;
            initialized = true;
        }
    }
}
