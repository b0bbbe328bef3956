/*
 * Satisfies the shared HUD interface without showing anything. The progress and dismiss calls do
 * nothing, and the success and error calls only wait.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Xamarin.Forms;
using Crowd.Alerting.Droid.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Crowd.Alerting.Droid.Helpers.HUDProvider))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class HUDProvider : IHUDProvider
    {

        public HUDProvider()
        {
        }

        public void DisplayProgress(string message)
        {
        }

        public async Task DisplaySuccess(string message, int millisecondsDelay = 3000)
        {
            // A caller awaiting this waits the given delay plus 250 ms, which is 3250 ms by
            // default.
            await Task.Delay(millisecondsDelay + 250);
        }

        public async Task DisplayError(string message, int millisecondsDelay = 3000)
        {
            await Task.Delay(millisecondsDelay + 250);
        }

        public void Dismiss()
        {
        }
    }
}
