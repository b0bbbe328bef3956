using Crowd.Alerting.Droid.Helpers;
using Xamarin.Forms;

[assembly: Dependency(typeof(Locale_Droid))]
namespace Crowd.Alerting.Droid.Helpers
{
    public class Locale_Droid : Interface.ILocale
    {
        /// <summary>The device locale as a .NET culture name, e.g. "it-IT".</summary>
        public string GetCurrent()
        {
            return Java.Util.Locale.Default.ToString().Replace("_", "-");
        }
    }
}
