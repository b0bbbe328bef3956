// Stand-in for Xamarin.Essentials: the served 1.8.1 package's netstandard build throws on every
// platform call, so this replaces it with the members the app uses. Launcher opens URIs on the
// device (recorded in DeviceState); VersionTracking keeps the app's version history in a file of
// the device's data directory (versions.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Stubs.Device;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            DeviceState.Open(uri);
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        static List<string> versions;

        public static bool IsFirstLaunchEver { get; private set; }
        public static bool IsFirstLaunchForCurrentVersion { get; private set; }
        public static string CurrentVersion { get; private set; }
        public static IEnumerable<string> VersionHistory => versions ?? new List<string>();

        /// <summary>Records this launch's version (the running app's assembly version) in the history.</summary>
        public static void Track()
        {
            var path = Path.Combine(DeviceState.DataDirectory, "versions.json");
            versions = File.Exists(path)
                ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path))
                : new List<string>();
            var app = Xamarin.Forms.Application.Current;
            CurrentVersion = (app?.GetType().Assembly.GetName().Version ?? new Version(1, 0)).ToString();
            IsFirstLaunchEver = versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
            {
                versions.Add(CurrentVersion);
                Directory.CreateDirectory(DeviceState.DataDirectory);
                File.WriteAllText(path, JsonConvert.SerializeObject(versions));
            }
        }
    }

    /// <summary>Named by App.xaml.cs's using; the app's connectivity events come from Plugin.Connectivity.</summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }
}
