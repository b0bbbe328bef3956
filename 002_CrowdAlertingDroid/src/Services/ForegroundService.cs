using Android.Content;
using Crowd.Alerting.Droid.Services;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(ForegroundService))]
namespace Crowd.Alerting.Droid.Services
{
    /// <summary>Keeps a trip alive: starts and stops LocationService.</summary>
    public class ForegroundService : Interface.IForegroundService
    {
        public void StartService1SAFENET()
        {
            Application.Context.StartService(new Intent(Application.Context, typeof(LocationService)));
        }

        public void StopService1SAFENET()
        {
            Application.Context.StopService(new Intent(Application.Context, typeof(LocationService)));
        }
    }
}
