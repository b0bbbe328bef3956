// Stand-in for the Android platform (Mono.Android): Android.App (Application, Activity, Service, Notification,
// NotificationManager and its tray, PendingIntent) and the manifest attributes that the Android head uses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public int Priority { get; set; }
    }

    /// <summary>The application context.</summary>
    public class Application : ContextWrapper
    {
        public static Context Context => AndroidDevice.AppContext;
    }

    /// <summary>An activity; AndroidDevice drives its lifecycle on the UI thread.</summary>
    public class Activity : ContextWrapper
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        /// <summary>Not handled by the app: the task goes to the background (Android 12+ for a launcher activity).</summary>
        public virtual void OnBackPressed() => AndroidDevice.Sleep();

        public void RunOnUiThread(Action action) => AndroidDevice.RunOnUiThread(action);
        public void Finish() => AndroidDevice.FinishActivity(this);

        internal void DoCreate(Bundle state) => OnCreate(state);
        internal void DoStart() => OnStart();
        internal void DoRestart() => OnRestart();
        internal void DoResume() => OnResume();
        internal void DoPause() => OnPause();
        internal void DoStop() => OnStop();
        internal void DoDestroy() => OnDestroy();
        internal void DoNewIntent(Intent intent) => OnNewIntent(intent);
        internal void DoBackPressed() => OnBackPressed();
    }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    /// <summary>A service; AndroidDevice creates it on the first start and calls OnStartCommand on the UI thread.</summary>
    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }

        int foregroundId;

        /// <summary>Runs the service in the foreground: its notification stands in the tray until StopForeground.</summary>
        public void StartForeground(int id, Notification notification)
        {
            foregroundId = id;
            NotificationManager.Device.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification) NotificationManager.Device.Cancel(foregroundId);
            foregroundId = 0;
        }
    }

    public class Notification
    {
        public int Id { get; internal set; }
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public bool ShowWhen { get; private set; } = true;
        public PendingIntent ContentIntent { get; private set; }
        public bool Ongoing { get; private set; }

        public class Builder
        {
            readonly Notification n = new Notification();

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetShowWhen(bool showWhen) { n.ShowWhen = showWhen; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
            public Notification Build() => (Notification)n.MemberwiseClone();
        }

        public override string ToString() => $"[{Title}] {Text}";
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id; Name = name; Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    /// <summary>The notification tray. From API 26 a notification whose channel was never created is not shown.</summary>
    public class NotificationManager
    {
        internal static readonly NotificationManager Device = new NotificationManager();

        readonly List<Notification> tray = new List<Notification>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => Device;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (tray) channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            lock (tray)
            {
                if (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId))
                {
                    Android.Util.Log.Warn("NotificationService", "No Channel found for id " + id + ", channel " + notification.ChannelId);
                    return;
                }
                tray.RemoveAll(n => n.Id == id);
                notification.Id = id;
                tray.Add(notification);
            }
        }

        public void Cancel(int id)
        {
            lock (tray) tray.RemoveAll(n => n.Id == id);
        }

        internal IReadOnlyList<Notification> Tray
        {
            get { lock (tray) return tray.ToList(); }
        }

        internal void Reset()
        {
            lock (tray) { tray.Clear(); channels.Clear(); }
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000, Mutable = 0x02000000 }

    /// <summary>
    /// A token for an intent to be sent later. As on Android, asking again for the same kind, request code and
    /// intent (action, data, component) returns the existing one (UpdateCurrent replaces its extras).
    /// </summary>
    public class PendingIntent
    {
        enum Kind { Activity, Broadcast }

        static readonly List<PendingIntent> all = new List<PendingIntent>();

        readonly Kind kind;
        readonly int requestCode;
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; private set; }
        public bool IsCancelled { get; private set; }

        PendingIntent(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.kind = kind; this.requestCode = requestCode; Intent = new Intent(intent); Flags = flags;
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Activity, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Broadcast, requestCode, intent, flags);

        static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (all)
            {
                var existing = all.FirstOrDefault(p => !p.IsCancelled && p.kind == kind && p.requestCode == requestCode
                    && p.Intent.Action == intent.Action && Equals(p.Intent.Data, intent.Data) && p.Intent.Component == intent.Component);
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    existing.IsCancelled = true;
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.Intent = new Intent(intent);
                    return existing;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return null;
                var created = new PendingIntent(kind, requestCode, intent, flags);
                all.Add(created);
                return created;
            }
        }

        public void Cancel() => IsCancelled = true;

        public void Send() => Send(null);

        /// <summary>Sends the intent; extras of <paramref name="fillIn"/> are added unless the PendingIntent is immutable.</summary>
        internal void Send(Bundle fillIn)
        {
            if (IsCancelled)
                throw new InvalidOperationException("PendingIntent.CanceledException");
            if ((Flags & PendingIntentFlags.OneShot) != 0)
                IsCancelled = true;
            var intent = new Intent(Intent);
            if (fillIn != null && (Flags & PendingIntentFlags.Immutable) == 0)
                foreach (var key in fillIn.KeySet()) intent.Extras.Put(key, fillIn.Get(key));
            if (kind == Kind.Activity) AndroidDevice.StartActivity(intent);
            else AndroidDevice.SendBroadcast(intent);
        }

        internal static void Reset()
        {
            lock (all) all.Clear();
        }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public bool DirectBootAware { get; set; }
        public string Name { get; set; }
    }
}
