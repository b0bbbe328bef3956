using System;
using System.Collections.Generic;
using System.Linq;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace Crowd.Alerting.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static class Settings
    {
		private static string UserLoggedInKEY = "UserLoggedInKEY";
		private static string UserLoggedInKEY2 = "UserLoggedInKEY2";
		private static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

		public static string TokenLogin
		{
			get
			{
				return AppSettings.GetValueOrDefault<string>("TokenLogin", "", null);
			}
			set
			{
				AppSettings.AddOrUpdateValue("TokenLogin", value, null);
			}
		}
		public static string FirstAlertInserted
		{
			get
			{
				return AppSettings.GetValueOrDefault<string>("FirstAlertInserted", "", null);
			}
			set
			{
				AppSettings.AddOrUpdateValue("FirstAlertInserted", value, null);
			}
		}
		/// <summary>
		/// This and the properties below are held only in memory and are lost when the process
		/// ends.
		/// </summary>
		public static Session UserSession { get; set; }
		public static string LastPointCheck { get; set; }
		public static string LastKMCheck { get; set; }
		public static string LoginAction
		{
			get;
			set;
		}

		public static Xamarin.Forms.Maps.Position MySearchPos
		{
			get;
			set;
		}

		public static string MySearchPosText
		{
			get;
			set;
		}



		/// <summary>
		/// Same fallbacks as the translation lookup: "###key###" for a missing key, "##OFFLINE##"
		/// when parameters are null or empty.
		/// </summary>
		public static string GetParameterValue(string key)
		{
			if (App.Parameters != null)
			{
				if (App.Parameters.Count > 0)
				{
					var content = App.Parameters.Where(x => x.ParameterKey == key).FirstOrDefault();
					if (content != null)
					{
						return content.ParameterValue;

					}
					else
					{
						//append on error missing translator string
						var formattedString = string.Empty;
						formattedString = "###" + key + "###";
						return formattedString;
					}
				}
				else
				{
					//append on error missing translator string
					var formattedString = string.Empty;
					formattedString = "##OFFLINE##";
					return formattedString;
				}
			}
			else
			{
				//append on error missing translator string
				var formattedString = string.Empty;
				formattedString = "##OFFLINE##";
				return formattedString;
			}
		}

		public static int GetParameterValueInt(string key)
		{
			if (App.Parameters != null)
			{
				if (App.Parameters.Count > 0)
				{
					var content = App.Parameters.Where(x => x.ParameterKey == key).FirstOrDefault();
					if (content != null)
					{
						int ret;
						try
						{
							// A leading "0" makes an empty value parse as 0; any non-numeric value
							// also gives 0, as does a missing key.
							ret = int.Parse(Convert.ToString("0"+content.ParameterValue));
						}
						catch { ret = 0; }
						return ret;
					}
					else
					{
						return 0;
					}
				}
				else
				{
					return 0;
				}
			}
			else
			{
				return 0;
			}
		}


		#region SETTINGS

		public static string LanguageDesc
		{
			get { return AppSettings.GetValueOrDefault<string>("LanguageDesc", "", null); }
			set { AppSettings.AddOrUpdateValue("LanguageDesc", value, null); }
		}

		public static async System.Threading.Tasks.Task<bool> Logout()
		{
			// Throws if no user is stored, because UserLoggedIn is then null.
			var userId = Settings.UserLoggedIn.ID;
			var ret = await PushHelper.Shared.UnregisterDevice(userId);

			// Local login state is cleared even when unregistering on the server fails; the result
			// only reports that failure.
			UserLoggedIn = null;
			TokenLogin = "";
			AlertNoAuthPush = false;
			AlertNoAuthGps = false;

			return ret;
		}

		/// <summary>
		/// Reading this property also sets LoginAction: "" when active, "SMS" when a phone code is
		/// pending, and "LOGIN" otherwise.
		/// </summary>
		public static bool IsLoggedIn
		{
			get
			{
				LoginAction = "LOGIN";
				if (UserLoggedIn != null)
				{
					if (UserLoggedIn.State == "ACTIVE")
					{
						LoginAction = "";
						return true;
					}
					else if (UserLoggedIn.State == "DELETED")
					{
						// A deleted user triggers App.DoBlock and is reported as not logged in.
						App.DoBlock();
					}
					else
					{
						if ((UserLoggedIn.PhoneCode ?? "") == "")
						{
							//first time or logout
							LoginAction = "LOGIN";
							return false;
						}
						else if ((UserLoggedIn.PhoneCode ?? "") != "")
						{
							//first time or logout
							LoginAction = "SMS";
							return false;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Setting's Key for UserLoggedIn
		/// </summary>
		public static User UserLoggedIn
		{
			get
			{
				string key = UserLoggedInKEY;
				try
				{
					// Deserialised on every read; unreadable JSON gives null, as if nobody were
					// logged in.
					string val = AppSettings.GetValueOrDefault<string>(key, null, null);
					if (string.IsNullOrEmpty(val))
						return null;

					return BaseBindingModel.FromJsonString<User>(val);
				}
				catch (Exception)
				{
					return null;
				}
			}
			set
			{
				if (value == null)
				{
					AppSettings.Remove(UserLoggedInKEY, null);
				}
				else
				{
					AppSettings.AddOrUpdateValue(UserLoggedInKEY, value.ToJsonString(), null);
				}
			}
		}

		/// <summary>
		/// Setting's Key for the telephone number
		/// </summary>
		public static string TelephoneNumber
		{
			get { return AppSettings.GetValueOrDefault<string>("TelephoneNumber", "", null); }
			set { AppSettings.AddOrUpdateValue("TelephoneNumber", value, null); }
		}
		public static double LastValidLatitude
		{
			get { return AppSettings.GetValueOrDefault<double>("LastValidLatitude", 0, null); }
			set { AppSettings.AddOrUpdateValue("LastValidLatitude", value, null); }
		}
		public static double LastValidLongitude
		{
			get { return AppSettings.GetValueOrDefault<double>("LastValidLongitude", 0, null); }
			set { AppSettings.AddOrUpdateValue("LastValidLongitude", value, null); }
		}

		/// <summary>
		/// Setting's Key for the push token
		/// </summary>
		public static string PushToken
		{
			get => AppSettings.GetValueOrDefault<string>("PushToken", null, null);
			set
			{
				AppSettings.AddOrUpdateValue("PushToken", value, null);
				// Listeners are notified on every assignment, even when the token is unchanged.
				PushTokenDidChange?.Invoke(null, EventArgs.Empty);
			}
		}
		public static bool ShowCounter
		{
			get { return AppSettings.GetValueOrDefault<bool>("ShowCounter", true, null); }
			set { AppSettings.AddOrUpdateValue("ShowCounter", value, null); }
		}
		public static bool NoPositionRetrieved
		{
			get { return AppSettings.GetValueOrDefault<bool>("NoPositionRetrieved", true, null); }
			set { AppSettings.AddOrUpdateValue("NoPositionRetrieved", value, null); }
		}

		public static bool NoPositionRetrievedGoCountry
		{
			get { return AppSettings.GetValueOrDefault<bool>("NoPositionRetrievedGoCountry", true, null); }
			set { AppSettings.AddOrUpdateValue("NoPositionRetrievedGoCountry", value, null); }
		}

		public static bool BackgroundGPS
		{
			get { return AppSettings.GetValueOrDefault<bool>("BackgroundGPS", true, null); }
			set { AppSettings.AddOrUpdateValue("BackgroundGPS", value, null); }
		}

		public static int AlertShowLimit
		{
			get { return AppSettings.GetValueOrDefault<int>("AlertShowLimit", 0, null); }
			set { AppSettings.AddOrUpdateValue("AlertShowLimit", value, null); }
		}

		public static bool NeedDownloadAppParameters
		{
			get { return AppSettings.GetValueOrDefault<bool>("NeedDownloadAppParameters", true, null); }
			set { AppSettings.AddOrUpdateValue("NeedDownloadAppParameters", value, null); }
		}


		public static bool NeedDownloadTranslations
		{
			get { return AppSettings.GetValueOrDefault<bool>("NeedDownloadTranslations", true, null); }
			set { AppSettings.AddOrUpdateValue("NeedDownloadTranslations", value, null); }
		}

		public static bool NeedDownloadResources
		{
			get { return AppSettings.GetValueOrDefault<bool>("NeedDownloadResources", true, null); }
			set { AppSettings.AddOrUpdateValue("NeedDownloadResources", value, null); }
		}

		public static DateTime? FlagTermsOfUse
		{
			get
			{
				var rr = default(DateTime?);
				var str = AppSettings.GetValueOrDefault<string>("FlagTermsOfUse", null, null);
				DateTime outDate;
				// Stored dates are written with ToString and read back with TryParse, so both rely
				// on the current culture; an unreadable or empty value returns null.
				if (!String.IsNullOrEmpty(str) && DateTime.TryParse(str, out outDate))
				{
					rr = outDate;
				}
				return rr;
			}
			// Assigning null stores an empty string, which reads back as null.
			set { AppSettings.AddOrUpdateValue("FlagTermsOfUse", value.ToString(), null); }
		}

		public static DateTime? FlagPersonalDataProtection
		{
			get
			{
				var rr = default(DateTime?);
				var str = AppSettings.GetValueOrDefault<string>("FlagPersonalDataProtection", null, null);
				DateTime outDate;
				if (!String.IsNullOrEmpty(str) && DateTime.TryParse(str, out outDate))
				{
					rr = outDate;
				}
				return rr;
			}
			set { AppSettings.AddOrUpdateValue("FlagPersonalDataProtection", value.ToString(), null); }
		}

		public static DateTime? FlagLicenseRestriction
		{
			get
			{
				var rr = default(DateTime?);
				var str = AppSettings.GetValueOrDefault<string>("FlagLicenseRestriction", null, null);
				DateTime outDate;
				if (!String.IsNullOrEmpty(str) && DateTime.TryParse(str, out outDate))
				{
					rr = outDate;
				}
				return rr;
			}
			set { AppSettings.AddOrUpdateValue("FlagLicenseRestriction", value.ToString(), null); }
		}

		public static DateTime? FirstOpenDate
		{
			get
			{
				var rr = default(DateTime?);
				var str = AppSettings.GetValueOrDefault<string>("FirstOpenDate", null, null);
				DateTime outDate;
				if (!String.IsNullOrEmpty(str) && DateTime.TryParse(str, out outDate))
				{
					rr = outDate;
				}
				return rr;
			}
			set { AppSettings.AddOrUpdateValue("FirstOpenDate", value.ToString(), null); }
		}

		/// <summary>
		/// Setting's Key for the review already sent flag
		/// </summary>
		public static bool SendedReview
		{
			get { return AppSettings.GetValueOrDefault<bool>("SendedReview", false, null); }
			set { AppSettings.AddOrUpdateValue("SendedReview", value, null); }
		}
		#endregion

		public static event EventHandler PushTokenDidChange;
		public static event VoidEventHandler LastPushDidChange;

		public static PushObject LastPush
		{
			get
			{
				// The storage key is "LasPush"; changing its spelling would lose stored values.
				string val = AppSettings.GetValueOrDefault<string>("LasPush", null, null);
				if (string.IsNullOrEmpty(val))
					return null;

				return BaseBindingModel.FromJsonString<PushObject>(val);
			}
			set
			{
				if (value == null)
				{
					AppSettings.Remove("LasPush", null);
				}
				else
				{
					AppSettings.AddOrUpdateValue("LasPush", value.ToJsonString(), null);
				}

				// Listeners are notified on both set and clear.
				LastPushDidChange?.Invoke();
			}
		}
		public static bool AlertNoAuthGps
		{
			// AlertNoAuthGps and AlertNoAuthPush share the key "AlertGps", so writing either one
			// changes both.
			get { return AppSettings.GetValueOrDefault<bool>("AlertGps", false, null); }
			set { AppSettings.AddOrUpdateValue("AlertGps", value, null); }
		}
		public static bool AlertNoAuthPush
		{
			get { return AppSettings.GetValueOrDefault<bool>("AlertGps", false, null); }
			set { AppSettings.AddOrUpdateValue("AlertGps", value, null); }
		}

		public static string LastAlertCodeOffline
		{
			// The storage key is spelled "LastAlermCodeOffline"; renaming it would orphan stored
			// values.
			get { return AppSettings.GetValueOrDefault<string>("LastAlermCodeOffline", null, null); }
			set { AppSettings.AddOrUpdateValue("LastAlermCodeOffline", value, null); }
		}

		public static string InvitationCode
		{
			get { return AppSettings.GetValueOrDefault<string>("InvitationCode", null, null); }
			set { AppSettings.AddOrUpdateValue("InvitationCode", value, null); }
		}
		
		public static bool TurotialReaded
		{
			get { return AppSettings.GetValueOrDefault<bool>("TurotialReaded", false, null); }
			set { AppSettings.AddOrUpdateValue("TurotialReaded", value, null); }
		}

		public static int BadgeNumber
		{
			get { return AppSettings.GetValueOrDefault<int>("BadgeNumber", 0, null); }
			set { AppSettings.AddOrUpdateValue("BadgeNumber", value, null); }
		}

		public static bool ViewTutorial1SAFENet
		{
			get { return AppSettings.GetValueOrDefault<bool>("ViewTutorial1SAFENet", false, null); }
			set { AppSettings.AddOrUpdateValue("ViewTutorial1SAFENet", value, null); }
		}

		public static bool ViewedOnboarding
		{
			get { return AppSettings.GetValueOrDefault<bool>("ViewedOnboarding", false, null); }
			set { AppSettings.AddOrUpdateValue("ViewedOnboarding", value, null); }
		}
		public static bool ViewAlertDefineTypologiesMonitoring
		{
			get { return AppSettings.GetValueOrDefault<bool>("ViewAlertDefineTypologiesMonitoring", true, null); }
			set { AppSettings.AddOrUpdateValue("ViewAlertDefineTypologiesMonitoring", value, null); }
		}
		public static bool PersonalInfoAlreadySet
		{
			get { return AppSettings.GetValueOrDefault<bool>("PersonalInfoAlreadySet", false, null); }
			set { AppSettings.AddOrUpdateValue("PersonalInfoAlreadySet", value, null); }
		}
	}
}
