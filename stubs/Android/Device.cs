// Stand-in for the Android platform: the device itself, as the phone host and the tests drive it — the UI thread
// (main looper), the activity and service lifecycle, broadcasts, the notification tray, FCM delivery, logcat.
// The phone's shared state (location, contacts, SMS, opened URIs, locale) is Stubs.Device.DeviceState.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Android.App
{
    /// <summary>The UI thread: one thread running posted work in order, with a SynchronizationContext posting to it.</summary>
    internal static class UiThread
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static Worker current = new Worker();

        public static bool IsCurrent => Thread.CurrentThread == current.Thread;

        public static void Post(Action action) => current.Post(action);

        public static void Invoke(Action action)
        {
            if (IsCurrent) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static bool WaitIdle(int quietMs, int timeoutMs)
        {
            var start = clock.ElapsedMilliseconds;
            while (clock.ElapsedMilliseconds - start < timeoutMs)
            {
                var worker = current;
                if (Volatile.Read(ref worker.Pending) == 0 && clock.ElapsedMilliseconds - Interlocked.Read(ref worker.LastWorkMs) >= quietMs)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Ends the current UI thread (work still queued is dropped) and starts a fresh one.</summary>
        public static void Restart()
        {
            var old = current;
            current = new Worker();
            old.Stop();
        }

        sealed class Worker
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            public readonly Thread Thread;
            public int Pending;
            public long LastWorkMs;

            public Worker()
            {
                Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                Thread.Start();
            }

            public void Post(Action action)
            {
                Interlocked.Increment(ref Pending);
                try { queue.Add(action); }
                catch (InvalidOperationException) { Interlocked.Decrement(ref Pending); }
            }

            public void Stop() => queue.CompleteAdding();

            void Loop()
            {
                SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    if (queue.IsAddingCompleted) break;
                    try { action(); }
                    catch (Exception ex) { AndroidDevice.ReportError(ex); }
                    finally
                    {
                        Interlocked.Exchange(ref LastWorkMs, clock.ElapsedMilliseconds);
                        Interlocked.Decrement(ref Pending);
                    }
                }
            }
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => UiThread.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>A dialog the app shows (DisplayAlert, DisplayActionSheet, DisplayPromptAsync); AndroidDevice answers it.</summary>
    public class Dialog
    {
        internal Action<int, string> Answer;
        internal Action Dismiss;

        public string Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>In display order: alert/prompt Accept then Cancel; action sheet Destruction, buttons, Cancel.</summary>
        public IReadOnlyList<string> Buttons { get; internal set; }
        public bool IsPrompt => Kind == "prompt";
        public string PromptText { get; internal set; }
        public string Placeholder { get; internal set; }
    }

    /// <summary>The device as its host (the phone console, tests) drives it. See /tmp/coord/android-api.md.</summary>
    public static class AndroidDevice
    {
        enum ActivityState { Resumed, Paused, Stopped }

        static readonly object sync = new object();
        static readonly List<string> logcat = new List<string>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly List<object> renderers = new List<object>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static int lastStartId;
        static ActivityState state;
        static Type appType;

        public static Application AppContext { get; } = new Application();
        public static Activity CurrentActivity { get; private set; }

        /// <summary>The installed app's package: the namespace of its launched activity.</summary>
        public static string PackageName => appType?.Namespace?.ToLowerInvariant() ?? "android";
        public static string VersionName => AppVersion.ToString(3);
        public static int VersionCode => Math.Max(1, AppVersion.Major * 10000 + AppVersion.Minor * 100 + AppVersion.Build);
        static Version AppVersion => appType?.Assembly.GetName().Version ?? new Version(1, 0, 0);

        /// <summary>This device's FCM registration token; made once per device data directory.</summary>
        public static string PushToken
        {
            get
            {
                lock (sync)
                {
                    var path = Path.Combine(Stubs.Device.DeviceState.DataDirectory, "fcm_token");
                    if (File.Exists(path))
                        return File.ReadAllText(path).Trim();
                    Directory.CreateDirectory(Stubs.Device.DeviceState.DataDirectory);
                    var token = Guid.NewGuid().ToString("N");
                    File.WriteAllText(path, token);
                    return token;
                }
            }
        }

        public static IReadOnlyList<Notification> Tray => NotificationManager.Device.Tray;
        public static IReadOnlyList<string> Logcat { get { lock (sync) return logcat.ToList(); } }
        public static IReadOnlyList<Exception> UnhandledErrors { get { lock (sync) return errors.ToList(); } }
        public static IReadOnlyList<object> Renderers { get { lock (sync) return renderers.ToList(); } }
        public static IReadOnlyList<Service> RunningServices { get { lock (sync) return services.Values.ToList(); } }

        /// <summary>Starts the app from the launcher: creates the activity and runs OnCreate, OnStart, OnResume.</summary>
        public static Activity Launch<TActivity>(Intent intent = null) where TActivity : Activity, new()
        {
            appType = typeof(TActivity);
            var newToken = !File.Exists(Path.Combine(Stubs.Device.DeviceState.DataDirectory, "fcm_token"));
            var token = PushToken;
            UiThread.Invoke(() => StartActivity(typeof(TActivity), intent ?? new Intent(AppContext, typeof(TActivity)) { Action = "android.intent.action.MAIN" }, true));
            if (newToken)
                RunMessagingService(service => service.OnNewToken(token));
            return CurrentActivity;
        }

        /// <summary>FCM renews this device's registration token: the new one is kept and the app's service gets OnNewToken.</summary>
        public static string RenewPushToken()
        {
            var token = Guid.NewGuid().ToString("N");
            lock (sync) File.WriteAllText(Path.Combine(Stubs.Device.DeviceState.DataDirectory, "fcm_token"), token);
            RunMessagingService(service => service.OnNewToken(token));
            return token;
        }

        /// <summary>An FCM data message for this device: the app's FirebaseMessagingService gets it on a worker thread.</summary>
        public static void DeliverPush(IDictionary<string, string> data)
        {
            RunMessagingService(service => service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(data)));
        }

        /// <summary>Taps the newest notification in the tray; false when the tray is empty.</summary>
        public static bool OpenLastNotification()
        {
            var notification = Tray.LastOrDefault();
            if (notification == null)
                return false;
            if (notification.AutoCancel)
                NotificationManager.Device.Cancel(notification.Id);
            notification.ContentIntent?.Send();
            return true;
        }

        /// <summary>Moves the phone: the fused provider passes the position to its callbacks and broadcasts.</summary>
        public static void SetLocation(double latitude, double longitude) => Stubs.Device.DeviceState.SetLocation(latitude, longitude);

        /// <summary>Home button: the activity is paused and stopped (Forms: OnSleep).</summary>
        public static void Sleep() => UiThread.Invoke(() =>
        {
            var activity = CurrentActivity;
            if (activity == null || state == ActivityState.Stopped) return;
            if (state == ActivityState.Resumed) { activity.DoPause(); state = ActivityState.Paused; }
            activity.DoStop(); state = ActivityState.Stopped;
        });

        /// <summary>Back to the app: the activity is restarted and resumed (Forms: OnResume).</summary>
        public static void Resume() => UiThread.Invoke(() =>
        {
            var activity = CurrentActivity;
            if (activity == null || state == ActivityState.Resumed) return;
            if (state == ActivityState.Stopped) { activity.DoRestart(); activity.DoStart(); }
            activity.DoResume(); state = ActivityState.Resumed;
        });

        public static void RunOnUiThread(Action action) => UiThread.Post(action);
        public static void InvokeOnUiThread(Action action) => UiThread.Invoke(action);

        public static T InvokeOnUiThread<T>(Func<T> func)
        {
            T result = default(T);
            UiThread.Invoke(() => result = func());
            return result;
        }

        /// <summary>Waits until the UI thread has had no work for quietMs; false on timeout.</summary>
        public static bool WaitIdle(int quietMs = 300, int timeoutMs = 15000) => UiThread.WaitIdle(quietMs, timeoutMs);

        public static void RunOnUi(Action action) => UiThread.Post(action);

        /// <summary>Runs an async function on the UI thread; the task completes when it does.</summary>
        public static Task RunOnUiAsync(Func<Task> func)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Post(async () =>
            {
                try { await func(); done.SetResult(true); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }

        public static bool WaitIdle(TimeSpan quiet, TimeSpan max) => UiThread.WaitIdle((int)quiet.TotalMilliseconds, (int)max.TotalMilliseconds);

        /// <summary>Open dialogs, the top one last.</summary>
        public static IReadOnlyList<Dialog> Dialogs { get { lock (sync) return dialogs.ToList(); } }

        /// <summary>Taps button <paramref name="buttonIndex"/> (of Dialog.Buttons) of the top dialog; a prompt takes <paramref name="promptText"/>.</summary>
        public static void AnswerDialog(int buttonIndex, string promptText = null) => UiThread.Invoke(() =>
        {
            Dialog top;
            lock (sync)
            {
                top = dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
                if (buttonIndex < 0 || buttonIndex >= top.Buttons.Count) throw new ArgumentOutOfRangeException(nameof(buttonIndex));
                dialogs.Remove(top);
            }
            top.Answer(buttonIndex, promptText);
        });

        /// <summary>The back button: dismisses the top dialog, else the activity's OnBackPressed (Forms back navigation;
        /// unhandled, the app goes to the background).</summary>
        public static void Back() => UiThread.Invoke(() =>
        {
            Dialog top;
            lock (sync)
            {
                top = dialogs.LastOrDefault();
                if (top != null) dialogs.Remove(top);
            }
            if (top != null) top.Dismiss();
            else CurrentActivity?.DoBackPressed();
        });

        /// <summary>Closes the app and clears the device's app state (tray, services, location requests, dialogs,
        /// Application.Current, Forms' service instances) and starts a fresh UI thread, so the app can boot again.</summary>
        public static void Reset()
        {
            UiThread.Invoke(() =>
            {
                if (CurrentActivity != null) FinishActivity(CurrentActivity);
                foreach (var service in RunningServices) service.OnDestroy();
            });
            lock (sync) { services.Clear(); renderers.Clear(); dialogs.Clear(); errors.Clear(); }
            NotificationManager.Device.Reset();
            PendingIntent.Reset();
            Android.Gms.Location.FusedLocationProviderClient.Reset();
            Xamarin.Forms.Platform.Android.HeadlessPlatformServices.StopTimers();
            Xamarin.Forms.Forms.Reset();
            UiThread.Restart();
        }

        public static void Shutdown() => Reset();

        // ---- used by the platform classes ----

        internal static void StartActivity(Intent intent) => UiThread.Invoke(() => StartActivity(intent.Component, intent, false));

        static void StartActivity(Type type, Intent intent, bool fromLauncher)
        {
            var current = CurrentActivity;
            if (current != null && current.GetType() == type)
            {
                var attribute = type.GetCustomAttribute<ActivityAttribute>();
                var singleTop = (attribute != null && attribute.LaunchMode != Android.Content.PM.LaunchMode.Multiple) || (intent.Flags & ActivityFlags.SingleTop) != 0;
                if (fromLauncher || singleTop)
                {
                    if (!fromLauncher)
                    {
                        if (state == ActivityState.Resumed) { current.DoPause(); state = ActivityState.Paused; }
                        current.DoNewIntent(intent);
                    }
                    if (state == ActivityState.Stopped) { current.DoRestart(); current.DoStart(); }
                    if (state != ActivityState.Resumed) { current.DoResume(); state = ActivityState.Resumed; }
                    return;
                }
            }
            if (current != null)
                FinishActivity(current);
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            CurrentActivity = activity;
            activity.DoCreate(null);
            activity.DoStart();
            activity.DoResume();
            state = ActivityState.Resumed;
        }

        internal static void FinishActivity(Activity activity) => UiThread.Invoke(() =>
        {
            if (activity != CurrentActivity) return;
            if (state == ActivityState.Resumed) activity.DoPause();
            if (state != ActivityState.Stopped) activity.DoStop();
            activity.DoDestroy();
            CurrentActivity = null;
        });

        internal static ComponentName StartService(Intent intent)
        {
            UiThread.Invoke(() =>
            {
                Service service;
                lock (sync) services.TryGetValue(intent.Component, out service);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(intent.Component);
                    lock (sync) services[intent.Component] = service;
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, Interlocked.Increment(ref lastStartId));
            });
            return new ComponentName(intent.Component);
        }

        internal static bool StopService(Intent intent)
        {
            Service service;
            lock (sync)
            {
                if (!services.TryGetValue(intent.Component, out service)) return false;
                services.Remove(intent.Component);
            }
            UiThread.Invoke(service.OnDestroy);
            return true;
        }

        /// <summary>Delivers a broadcast on the UI thread to its receiver, or to the app's receivers whose filter has its action.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            var receivers = intent.Component != null
                ? new List<Type> { intent.Component }
                : AppTypes(typeof(BroadcastReceiver)).Where(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))).ToList();
            foreach (var type in receivers)
                UiThread.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(AppContext, intent));
        }

        internal static int AddLog(string level, string tag, string message)
        {
            lock (sync)
            {
                logcat.Add($"{level}/{tag}: {message}");
                if (logcat.Count > 2000) logcat.RemoveRange(0, logcat.Count - 2000);
            }
            return 0;
        }

        internal static void ReportError(Exception ex)
        {
            lock (sync) errors.Add(ex);
            Console.Error.WriteLine("[android] unhandled exception on the UI thread: " + ex);
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (sync) dialogs.Add(dialog);
        }

        internal static void AddRenderer(object renderer)
        {
            lock (sync) renderers.Add(renderer);
        }

        static void RunMessagingService(Action<Firebase.Messaging.FirebaseMessagingService> action)
        {
            var type = AppTypes(typeof(Firebase.Messaging.FirebaseMessagingService)).FirstOrDefault();
            if (type == null)
            {
                AddLog("W", "FirebaseMessaging", "no FirebaseMessagingService in the app");
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
                    service.OnCreate();
                    action(service);
                    service.OnDestroy();
                }
                catch (Exception ex) { ReportError(ex); }
            }).Wait();
        }

        static IEnumerable<Type> AppTypes(Type baseType)
        {
            var assemblies = appType != null ? new[] { appType.Assembly } : AppDomain.CurrentDomain.GetAssemblies();
            return assemblies.SelectMany(a => a.GetTypes()).Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t != baseType);
        }
    }
}
