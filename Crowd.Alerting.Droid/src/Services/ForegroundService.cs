using Android.Content;
using Android.OS;
using Crowd.Alerting.Droid.Services;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(ForegroundService))]
namespace Crowd.Alerting.Droid.Services
{
    /// <summary>Keeps a trip alive: starts LocationService as a foreground service and stops it.</summary>
    public class ForegroundService : Interface.IForegroundService
    {
        public void StartService1SAFENET()
        {
            var intent = new Intent(Application.Context, typeof(LocationService));
            // From Android 8 a service started in the background is stopped soon unless it runs in the foreground.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                Application.Context.StartForegroundService(intent);
            else
                Application.Context.StartService(intent);
        }

        public void StopService1SAFENET()
        {
            Application.Context.StopService(new Intent(Application.Context, typeof(LocationService)));
        }
    }
}
