// The phone stand-in: boots the device (stubs/Android), starts the stub server in-process unless one is given,
// launches the app's MainActivity and carries out the phone's commands. It does the device's part and no more:
// the SIM's SMS inbox and the FCM connection are polled from the server's device channels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Newtonsoft.Json;
using Stubs.Device;
using Xamarin.Forms;
using Address = Plugin.Geolocator.Abstractions.Address;

namespace Stubs.Phone
{
    public class PhoneSession : IDisposable
    {
        static readonly SemaphoreSlim bootLock = new SemaphoreSlim(1, 1);
        readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly List<string> events = new List<string>();
        Timer poller;
        int openedSeen, traySeen, polling;
        IAsyncDisposable server;

        public string ServerUrl { get; private set; }
        public string DataDirectory => DeviceState.DataDirectory;
        public ScreenText Screen { get; } = new ScreenText();
        public string LastScreen { get; private set; } = "";

        /// <summary>Boots the phone: a device with the data folder given (kept between runs), the server given or
        /// one started here on a free loopback port, and the app launched from MainActivity (with the intent given, e.g.
        /// a tray notification's, or as from the launcher).</summary>
        public static PhoneSession Boot(string serverUrl = null, string dataDirectory = null, Android.Content.Intent launchIntent = null)
        {
            if (!bootLock.Wait(TimeSpan.FromSeconds(30)))
                throw new InvalidOperationException("another phone is still running in this process: dispose it first");
            var phone = new PhoneSession();
            if (dataDirectory != null) DeviceState.DataDirectory = dataDirectory;
            Directory.CreateDirectory(DeviceState.DataDirectory);
            // The app's private files folder (Environment.SpecialFolder.MyDocuments on Android) is the device's folder.
            Environment.SetEnvironmentVariable("HOME", DeviceState.DataDirectory);
            Directory.CreateDirectory(Path.Combine(DeviceState.DataDirectory, "Documents"));
            if (string.IsNullOrEmpty(serverUrl))
            {
                serverUrl = $"http://127.0.0.1:{FreePort()}/";
                phone.server = Crowd.Alerting.Server.ServerHost.StartAsync(serverUrl.TrimEnd('/')).GetAwaiter().GetResult();
            }
            phone.ServerUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
            Environment.SetEnvironmentVariable("CROWD_ALERTING_SERVER", phone.ServerUrl);
            Plugin.Geolocator.CrossGeolocator.ReverseGeocoder = phone.Geocode;
            AndroidDevice.Launch<Crowd.Alerting.Droid.MainActivity>(launchIntent);
            phone.poller = new Timer(_ => phone.Poll(), null, 300, 300);
            phone.Settle();
            return phone;
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task<IEnumerable<Address>> Geocode(double lat, double lon)
        {
            var json = await http.GetStringAsync(ServerUrl + "_device/geocode?lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lon=" + lon.ToString(CultureInfo.InvariantCulture));
            return JsonConvert.DeserializeObject<List<Address>>(json);
        }

        void Poll()
        {
            if (Interlocked.Exchange(ref polling, 1) == 1) return;
            try
            {
                var number = Crowd.Alerting.Helpers.Settings.TelephoneNumber;
                if (!string.IsNullOrEmpty(number))
                    foreach (var sms in Get<List<SmsMessage>>("_device/sms?phone=" + Uri.EscapeDataString(number)))
                    {
                        lock (DeviceState.SmsInbox) DeviceState.SmsInbox.Add(sms);
                        Event($"SMS from {sms.From}: {sms.Body}");
                    }
                foreach (var data in Get<List<Dictionary<string, string>>>("_device/push?token=" + Uri.EscapeDataString(AndroidDevice.PushToken)))
                    AndroidDevice.DeliverPush(data);
            }
            catch (Exception) { }
            finally { polling = 0; }
        }

        T Get<T>(string path) where T : new() =>
            JsonConvert.DeserializeObject<T>(http.GetStringAsync(ServerUrl + path).GetAwaiter().GetResult()) ?? new T();

        void Event(string text) { lock (events) events.Add(text); }

        /// <summary>Waits until the app has done what the last command started.</summary>
        public void Settle(double seconds = 0)
        {
            if (seconds > 0) Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Thread.Sleep(100);
            AndroidDevice.WaitIdle(400, 20000);
        }

        /// <summary>Carries out one phone command (see README) and waits for the app.</summary>
        public void Do(string command)
        {
            var parts = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;
            string Rest(int from) => string.Join(" ", parts.Skip(from));
            switch (parts[0])
            {
                case "tap": Tap(Target(parts[1])); break;
                case "type": Type(Target(parts[1]), Rest(2)); break;
                case "pick":
                    var picker = (Picker)Target(parts[1]);
                    AndroidDevice.InvokeOnUiThread(() => picker.SelectedIndex = int.Parse(parts[2]));
                    break;
                case "back": AndroidDevice.Back(); break;
                case "gps":
                    AndroidDevice.SetLocation(double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
                    break;
                case "push": AndroidDevice.DeliverPush(PushData(parts.Skip(1))); break;
                case "open":
                    if (!AndroidDevice.OpenLastNotification()) Event("the tray is empty");
                    break;
                case "contact":
                    lock (DeviceState.Contacts)
                        DeviceState.Contacts.Add(new PhoneContactEntry { Name = string.Join(" ", parts.Skip(1).Take(parts.Length - 2)), Number = parts[parts.Length - 1] });
                    break;
                case "sleep": AndroidDevice.Sleep(); break;
                case "resume": AndroidDevice.Resume(); break;
                case "net": DeviceState.SetConnected(parts[1] == "on"); break;
                case "wait": Settle(double.Parse(parts[1], CultureInfo.InvariantCulture)); return;
                default: throw new ArgumentException("unknown command: " + parts[0]);
            }
            Settle();
        }

        static Dictionary<string, string> PushData(IEnumerable<string> tokens)
        {
            var data = new Dictionary<string, string>();
            string last = null;
            foreach (var t in tokens)
            {
                int eq = t.IndexOf('=');
                if (eq > 0) data[last = t.Substring(0, eq)] = t.Substring(eq + 1);
                else if (last != null) data[last] += " " + t;
            }
            return data;
        }

        object Target(string number)
        {
            int n = int.Parse(number);
            if (n < 1 || n > Screen.Targets.Count) throw new ArgumentException($"nothing numbered {n} on the screen");
            return Screen.Targets[n - 1];
        }

        /// <summary>The number of the first thing on the last screen whose line contains the text.</summary>
        public int Find(string text)
        {
            foreach (var line in LastScreen.Split('\n'))
            {
                var t = line.Trim();
                if (t.StartsWith("[") && t.Contains(text))
                    return int.Parse(t.Substring(1, t.IndexOf(']') - 1));
            }
            throw new ArgumentException($"\"{text}\" is not on the screen:\n{LastScreen}");
        }

        void Type(object target, string text) => AndroidDevice.InvokeOnUiThread(() =>
        {
            switch (target)
            {
                case Entry e: e.Text = text; e.SendCompleted(); break;
                case Editor ed: ed.Text = text; ed.SendCompleted(); break;
                case SearchBar s: s.Text = text; s.OnSearchButtonPressed(); break;
                default: throw new ArgumentException("that is not a text field");
            }
        });

        void Tap(object target) => AndroidDevice.InvokeOnUiThread(() =>
        {
            switch (target)
            {
                case DialogButton d: AndroidDevice.AnswerDialog(d.Index); break;
                case Button b: ((IButtonController)b).SendClicked(); break;
                case ImageButton ib: ((IButtonController)ib).SendClicked(); break;
                case Switch sw: sw.IsToggled = !sw.IsToggled; break;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; break;
                case Picker p:
                    Event("choices: " + string.Join(", ", (p.Items.Count > 0 ? p.Items.Cast<object>() : p.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select((o, i) => $"{i} {o}")));
                    break;
                case PinTarget pin:
                    var click = pin.Map.GetType().GetMethod("ClickOnPin");
                    var id = (pin.Pin as Xamarin.Forms.Maps.Pin)?.Id?.ToString();
                    if (click != null) click.Invoke(pin.Map, new object[] { id });
                    else pin.Pin.GetType().GetMethod("SendMarkerClick")?.Invoke(pin.Pin, null);
                    break;
                case Row row: TapRow(row); break;
                case View v: SendTaps(v); break;
            }
        });

        static bool SendTaps(View v)
        {
            var taps = v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            foreach (var tap in taps) tap.SendTapped(v);
            return taps.Count > 0;
        }

        static View FirstTappable(Element e)
        {
            if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) return v;
            foreach (var child in ((IElementController)e).LogicalChildren)
            {
                var found = FirstTappable(child);
                if (found != null) return found;
            }
            return null;
        }

        static void TapRow(Row row)
        {
            switch (row.Owner)
            {
                case ListView list:
                    var cell = new ViewCell { BindingContext = row.Item, View = row.View as View };
                    list.NotifyRowTapped(row.Index, cell);
                    if (list.ItemTemplate != null && row.View != null && FirstTappable(row.View) is View tv) SendTaps(tv);
                    break;
                case SelectableItemsView items when items.SelectionMode != SelectionMode.None:
                    items.SelectedItem = row.Item;
                    break;
                default:
                    if (row.View != null && FirstTappable(row.View) is View t) SendTaps(t);
                    break;
            }
        }

        /// <summary>The screen as text, with what happened on the device since the last one.</summary>
        public string Output()
        {
            var sb = new StringBuilder();
            var opened = DeviceState.OpenedUris.ToList();
            foreach (var uri in opened.Skip(openedSeen)) Event("opened: " + uri);
            openedSeen = opened.Count;
            var tray = AndroidDevice.Tray;
            foreach (var n in tray.Skip(Math.Min(traySeen, tray.Count))) Event($"notification: {n.Title} - {n.Text}");
            traySeen = tray.Count;
            foreach (var error in AndroidDevice.UnhandledErrors.Skip(errorsSeen)) Event("app error: " + error.GetType().Name + ": " + error.Message);
            errorsSeen = AndroidDevice.UnhandledErrors.Count;
            LastScreen = AndroidDevice.InvokeOnUiThread(() => Screen.Render(Xamarin.Forms.Application.Current));
            var dialogs = AndroidDevice.Dialogs;
            if (dialogs.Count > 0)
            {
                var d = dialogs[dialogs.Count - 1];
                var text = new StringBuilder();
                text.AppendLine($"-- dialog \"{d.Title}\": {d.Message}");
                for (int i = 0; i < d.Buttons.Count; i++)
                {
                    Screen.Targets.Add(new DialogButton(i));
                    text.AppendLine($"  [{Screen.Targets.Count}] \"{d.Buttons[i]}\"");
                }
                LastScreen += text.ToString();
            }
            lock (events)
            {
                foreach (var e in events) sb.AppendLine("* " + e);
                events.Clear();
            }
            sb.Append(LastScreen);
            return sb.ToString();
        }

        int errorsSeen;

        public void Dispose()
        {
            poller?.Dispose();
            AndroidDevice.Shutdown();
            server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            http.Dispose();
            bootLock.Release();
        }
    }

    public class DialogButton
    {
        public DialogButton(int index) { Index = index; }
        public int Index { get; }
    }
}
