/*
 * Implements the shared analytics interface. Every LogEvent overload funnels into the dictionary
 * overload, which copies any parameters into a Bundle and then calls SetScreenName with the screen
 * name and class.
 */
using System.Collections.Generic;
using Android.OS;
using Crowd.Alerting.Helpers;
using Xamarin.Forms;
using Crowd.Alerting.Droid.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Crowd.Alerting.Droid.Helpers.MyAnalytics))]
namespace Crowd.Alerting.Droid.Helpers
{
	public class MyAnalytics : Crowd.Alerting.Interface.IAnalytics
	{
		public void LogAnalytics(string ItemId, string ItemName, string ContentType)
		{
			var bundle = new Bundle();
		}

		public void LogEvent(string screenName, string screenClass, string eventId)
		{
			LogEvent(screenName, screenClass, eventId, null);
		}

		public void LogEvent(string screenName, string screenClass, string eventId, string paramName, string value)
		{
			// A single name/value pair is wrapped in a one-entry dictionary. A null paramName
			// makes that initializer throw before anything is logged.
			LogEvent(screenName, screenClass, eventId, new Dictionary<string, string>() { { paramName, value } });
		}

		public void LogEvent(string screenName, string screenClass, string eventId, IDictionary<string, string> parameters)
		{
			// Null parameters skip building the Bundle and go straight to SetScreenName.
			if (parameters == null)
			{
				SetScreenName(screenName, screenClass);
				return;
			}

			var param = new Bundle();

			foreach (var p in parameters)
			{
				param.PutString(p.Key, p.Value);
			}

			SetScreenName(screenName, screenClass);
		}

		public void SetScreenName(string screenName, string screenClass)
		{
		}
	}
}
