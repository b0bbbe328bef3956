/*
 * Static helpers that resolve the platform IDevice implementation through DependencyService on
 * every call. They report push and location permission, app version, device model and screen
 * scale, or set the app badge count. Nothing is cached, so each call does a fresh lookup.
 */
using System;

namespace Crowd.Alerting.Interface
{
    public class IDeviceShared
    {
        public static bool PushAuthenticated()
        {
            return Xamarin.Forms.DependencyService.Get<IDevice>().PushAuthenticated();
        }

        public static bool PositionAuthenticated()
        {
            return Xamarin.Forms.DependencyService.Get<IDevice>().PositionAuthenticated();
        }

        public static string Version()
        {
            return Xamarin.Forms.DependencyService.Get<IDevice>().Version();
        }
        public static string Model()
        {
            return Xamarin.Forms.DependencyService.Get<IDevice>().Model();
        }

        public static int Scale()
        {
            return Xamarin.Forms.DependencyService.Get<IDevice>().Scale();
        }

        public static void SetBadgeNumber(int number)
        {
            Xamarin.Forms.DependencyService.Get<IDevice>().SetBadgeNumber(number);
        }
    }
}
