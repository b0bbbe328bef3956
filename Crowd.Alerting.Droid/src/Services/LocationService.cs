using System.Timers;
using Android.App;
using Android.Content;
using Android.OS;
using Crowd.Alerting.Helpers;

namespace Crowd.Alerting.Droid.Services
{
    /// <summary>
    /// Exported service that keeps a trip alive: OnStartCommand puts it in the foreground with an
    /// ongoing notification and sets up a repeating timer whose handler only writes a debug log.
    /// </summary>
    [Service(Exported = true, Name = "crowd.Alerting.Droid.Services.LocationService")]
    public class LocationService : Android.App.Service
    {
        static Timer _timer;

        const int NotificationId = 1001;

        private IBinder binder;

        private int TimerTimeout;

        public override IBinder OnBind(Intent intent)
        {
            return this.binder;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            binder = new LocalBinder(this);
        }

        /// <summary>
        /// The period is read in milliseconds from the "timeout" extra. A null intent, as on a
        /// sticky restart, falls back to 30000 ms (30 s).
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);

            var notificationBuilder = new Notification.Builder(this)
                .SetContentTitle(Language.GetStringByKey("MONITORING_SERVICE_RUNNING"))
                .SetSmallIcon(2131165405)
                .SetOngoing(true);
            if ((int)Android.OS.Build.VERSION.SdkInt >= (int)Android.OS.BuildVersionCodes.O)
            {
                notificationBuilder.SetChannelId("IXRANO");
            }
            StartForeground(NotificationId, notificationBuilder.Build());

            var commandResult = StartCommandResult.StickyCompatibility;

            if (intent != null)
            {
                this.TimerTimeout = intent.GetIntExtra("timeout", 30000);
            }
            else
            {
                this.TimerTimeout = 30000;
            }

            // a new start replaces the timer of the earlier one
            _timer?.Dispose();
            _timer = new Timer(this.TimerTimeout);
            _timer.Elapsed += _timer_Elapsed; //Execute every n second

            _timer.Enabled = true;

            return commandResult;
        }

        public override void OnDestroy()
        {
            _timer?.Dispose();
            _timer = null;
            StopForeground(true);
            base.OnDestroy();
        }

        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Logger.Debug("IXRANO Timer Elapsed"); 
        }
    }

    /// <summary>
    /// Hands a bound client the running LocationService that created it.
    /// </summary>
    public class LocalBinder : Binder
    {
        LocationService ls;

        public LocalBinder(LocationService service)
        {
            ls = service;
        }

        public LocationService getService()
        {
            return ls;
        }
    }

}
