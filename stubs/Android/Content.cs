// Stand-in for the Android platform (Mono.Android): Android.Content (Context, Intent, BroadcastReceiver,
// ContentResolver), Android.Content.PM, Android.Content.Res, Android.Database and Android.Provider members that
// the Android head uses. Contacts come from Stubs.Device.DeviceState.Contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, SingleTop = 0x20000000, ClearTop = 0x04000000 }

    public abstract class Context
    {
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => AndroidDevice.AppContext;
        public virtual Resources Resources => Resources.Device;
        public virtual PackageManager PackageManager => PackageManager.Device;
        public virtual string PackageName => AndroidDevice.PackageName;
        public virtual ContentResolver ContentResolver => ContentResolver.Device;

        /// <summary>The phone host grants the app's permissions.</summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public object GetSystemService(string name) => name == NotificationService ? NotificationManager.Device : null;

        public ComponentName StartService(Intent intent) => AndroidDevice.StartService(intent);
        public ComponentName StartForegroundService(Intent intent) => AndroidDevice.StartService(intent);
        public bool StopService(Intent intent) => AndroidDevice.StopService(intent);
    }

    public class ContextWrapper : Context { }

    public class ComponentName
    {
        public Type Type { get; }
        public ComponentName(Type type) { Type = type; }
        public string ClassName => Type.FullName;
    }

    public class Intent
    {
        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Intent(Context context, Java.Lang.Class type) : this(context, type.Type) { }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Component = other.Component; Flags = other.Flags;
            Extras = new Bundle(other.Extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; } = new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Answers queries on the contacts provider from the phone's contacts.</summary>
    public class ContentResolver
    {
        internal static readonly ContentResolver Device = new ContentResolver();

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (!Equals(uri, Android.Provider.ContactsContract.CommonDataKinds.Phone.ContentUri))
                return null;
            List<Stubs.Device.PhoneContactEntry> contacts;
            lock (Stubs.Device.DeviceState.Contacts) contacts = Stubs.Device.DeviceState.Contacts.ToList();
            var rows = contacts.Select((c, i) => projection.Select(column =>
                column == Android.Provider.ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Id ? (i + 1).ToString()
                : column == Android.Provider.ContactsContract.CommonDataKinds.Phone.InterfaceConsts.DisplayName ? c.Name
                : column == Android.Provider.ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1 ? c.Number
                : null).ToArray()).ToList();
            return new ListCursor(projection, rows);
        }
    }

    class ListCursor : ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        public ListCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }

        public int Count => rows.Count;
        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public bool MoveToNext() { position++; return position < rows.Count; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public string GetString(int columnIndex) => rows[position][columnIndex];
        public void Close() { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    /// <summary>Knows the one installed package: the app whose activity was launched.</summary>
    public class PackageManager
    {
        internal static readonly PackageManager Device = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != AndroidDevice.PackageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidDevice.VersionName, VersionCode = AndroidDevice.VersionCode };
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources Device = new Resources();

        /// <summary>The phone's screen: 1080 x 2340 px at density 2.75.</summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.75f };
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string DisplayName = "display_name";
                    public const string Data1 = "data1";
                    public const string PhotoThumbUri = "photo_thumb_uri";
                }
            }
        }
    }
}
