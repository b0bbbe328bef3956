/*
 * Registers the Android IFacebook that shared code resolves through the Xamarin.Forms dependency
 * attribute; its logging ignores every argument it receives.
 */
using System.Collections.Generic;
using Android.OS;
using Crowd.Alerting.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(Crowd.Alerting.Droid.Services.FacebookService))]

namespace Crowd.Alerting.Droid.Services
{
    /// <summary>
    /// IFacebook implementation whose LogEvent records nothing.
    /// </summary>
    public class FacebookService : IFacebook
    {
        /// <summary>
        /// Callers may pass only the event name, since parameters default to null and zero; no
        /// argument is read.
        /// </summary>
        public void LogEvent(App.FacebookTrace eventName, IDictionary<string, string> parameters = null, double valueToSum = 0)
        {
    
        }
    }
}
