/*
 * Declares event logging with optional parameters and a summed value defaulting to zero.
 */
using System.Collections.Generic;

namespace Crowd.Alerting.Interface
{
    public interface IFacebook
    {
        void LogEvent(App.FacebookTrace eventName, IDictionary<string, string> parameters = null, double valueToSum = 0);
    }
}
