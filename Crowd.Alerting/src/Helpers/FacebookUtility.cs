using System;
using System.Collections.Generic;
using Crowd.Alerting.Interface;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
    public static class FacebookUtility
    {
        public static IFacebook FacebookServiceInstance;

        /// <summary>
        /// The service is resolved again on every call, and all errors are swallowed so that
        /// tracing never breaks the caller.
        /// </summary>
        public static void TraceFacebookPage(App.FacebookTrace eventname, Dictionary<string, string> dictionary = null, decimal valueToSum = 0)
        {
            try
            {
                // When no IFacebook implementation is registered, Get returns null and the event
                // is skipped.
                FacebookServiceInstance = DependencyService.Get<IFacebook>();
                FacebookServiceInstance?.LogEvent(eventname, dictionary, Convert.ToDouble(valueToSum));
            }
            catch (Exception ex)
            {

            }

        }
    }
}
