// Stand-in for the Android platform (Mono.Android): Android.OS, Android.Runtime, Android.Util, Android.Net,
// Android.Text, Android.Media, Java.Lang and Java.Util members that the Android head uses.
using System;
using System.Collections.Generic;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    /// <summary>A key/value bag as on Android (intent extras, saved state).</summary>
    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public ICollection<string> KeySet() => values.Keys;
        internal void Put(string key, object value) => values[key] = value;
        internal object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    public interface IBinder { }

    public class Binder : IBinder { }

    /// <summary>Loopers: the main looper is the UI thread of the device.</summary>
    public class Looper
    {
        public static Looper MainLooper { get; } = new Looper();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Resource ids are fixed at build time here; nothing to update at run time.</summary>
    public static class ResourceIdManager
    {
        static bool updated;
        public static void UpdateIdValues() { updated = true; }
        public static bool Updated => updated;
    }
}

namespace Android.Util
{
    /// <summary>Logcat: lines go to AndroidDevice.Logcat.</summary>
    public static class Log
    {
        public static int Info(string tag, string msg) => Android.App.AndroidDevice.AddLog("I", tag, msg);
        public static int Debug(string tag, string msg) => Android.App.AndroidDevice.AddLog("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Android.App.AndroidDevice.AddLog("D", tag, string.Format(format, args));
        public static int Warn(string tag, string msg) => Android.App.AndroidDevice.AddLog("W", tag, msg);
    }

    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string value;
        Uri(string value) { this.value = value; }
        public static Uri Parse(string uriString) => uriString == null ? null : new Uri(uriString);
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is Uri u && u.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }
}

namespace Android.Media
{
    public enum Stream { Music = 3, Notification = 5 }
}

namespace Java.Lang
{
    /// <summary>A Java class handle: here the .NET type it names.</summary>
    public class Class
    {
        public Type Type { get; }
        Class(Type type) { Type = type; }
        public static Class FromType(Type type) => new Class(type);
    }
}

namespace Java.Util
{
    /// <summary>The device locale, from Stubs.Device.DeviceState.Locale ("en-US" is shown as "en_US").</summary>
    public class Locale
    {
        public string Language { get; }
        public string Country { get; }

        public Locale(string language, string country = "")
        {
            Language = language ?? "";
            Country = country ?? "";
        }

        public static Locale Default
        {
            get
            {
                var parts = (Stubs.Device.DeviceState.Locale ?? "en-US").Replace('_', '-').Split('-');
                return new Locale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[parts.Length - 1].ToUpperInvariant() : "");
            }
        }

        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }
}
