/*
 * Answers device queries for the shared Xamarin.Forms code as its IDevice dependency: a display
 * scale, whether push and location access are granted, the app version string and a fixed model
 * name. It keeps no state between calls.
 */
using System;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Text;
using Crowd.Alerting.Droid.Helpers;
using Xamarin.Forms;
using Application = Android.App.Application;
using Build = Android.OS.Build;


[assembly: Dependency(typeof(Device_Droid))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class Device_Droid : Interface.IDevice
    {
        int Interface.IDevice.Scale()
        {
            // Density is divided by 163 and rounded. A result of 0 falls back to 1: for a density
            // of 2, 2/163 is about 0.01, which rounds to 0, so the method returns 1.
            var scale = Xamarin.Forms.Forms.Context.Resources.DisplayMetrics.Density / 163f;

            return (int)(Math.Round(scale) > 0 ? Math.Round(scale) : 1);
        }

        public bool PushAuthenticated()
        {
            return true;
        }

        public bool PositionAuthenticated()
        {
            var result = false;

            // Before API 23 there are no runtime permissions, so the else branch reports true.
            // From API 23 on, only a granted coarse-location permission counts.
            if ((int)Build.VERSION.SdkInt >= 23 && Xamarin.Forms.Forms.Context.CheckSelfPermission(Manifest.Permission.AccessCoarseLocation) == Permission.Granted)
            {
                result = true;
            }
            else
            {
                if ((int)Build.VERSION.SdkInt < 23)
                    result = true;
            }
            return result;
        }


        public string Version()
        {
            var context = Xamarin.Forms.Forms.Context;
            string versionName = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            var versionCode = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;

            return string.Format("{0}({1})", versionName, versionCode);

        }

        public void SetBadgeNumber(int number)
        {
        }

        public string Model()
        {
            return "Android";
        }
    }
}
