// Stand-in for the phone itself: the state of the device that the Android stand-in (stubs/Android),
// the plugin stand-ins and the phone host (stubs/Phone) share. Not part of the app.
using System;
using System.Collections.Generic;
using System.IO;

namespace Stubs.Device
{
    public class PhoneContactEntry
    {
        public string Name { get; set; }
        public string Number { get; set; }
    }

    public class SmsMessage
    {
        public string From { get; set; }
        public string Body { get; set; }
    }

    public static class DeviceState
    {
        static readonly object sync = new object();

        /// <summary>Folder of the device's files (settings, cache); the host sets it.</summary>
        public static string DataDirectory { get; set; } =
            Environment.GetEnvironmentVariable("CROWD_ALERTING_DEVICE_DIR")
            ?? Path.Combine(Path.GetTempPath(), "crowd-alerting-device");

        public static double? Latitude { get; private set; }
        public static double? Longitude { get; private set; }
        public static event Action<double, double> LocationChanged;

        public static void SetLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            LocationChanged?.Invoke(latitude, longitude);
        }

        public static bool IsConnected { get; private set; } = true;
        public static event Action<bool> ConnectivityChanged;

        public static void SetConnected(bool connected)
        {
            if (IsConnected == connected) return;
            IsConnected = connected;
            ConnectivityChanged?.Invoke(connected);
        }

        public static string Locale { get; set; } = "en-US";

        public static List<PhoneContactEntry> Contacts { get; } = new List<PhoneContactEntry>();
        public static List<SmsMessage> SmsInbox { get; } = new List<SmsMessage>();

        /// <summary>URIs, mails, shares and store pages the app asked the device to open, in order.</summary>
        public static List<string> OpenedUris { get; } = new List<string>();

        public static void Open(string what)
        {
            lock (sync) OpenedUris.Add(what);
        }

        /// <summary>Charge of the battery in percent (Plugin.Battery reads it).</summary>
        public static int BatteryPercent { get; set; } = 100;

        /// <summary>Number on the app icon's badge (Plugin.Badge writes it; 0 = no badge).</summary>
        public static int BadgeCount { get; set; }

        /// <summary>Sounds the app played through the speaker (Plugin.SimpleAudioPlayer), bytes of each.</summary>
        public static List<int> PlayedSounds { get; } = new List<int>();

        public static void Reset()
        {
            Latitude = Longitude = null;
            IsConnected = true;
            BatteryPercent = 100;
            BadgeCount = 0;
            PlayedSounds.Clear();
            Contacts.Clear();
            SmsInbox.Clear();
            OpenedUris.Clear();
        }
    }
}
