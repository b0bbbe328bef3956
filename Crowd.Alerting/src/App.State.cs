/*
 * Holds process-wide app state as public static fields on the partial App class, so any code in
 * the app reads and writes the same values without passing them around. Fields start at neutral
 * values: empty strings, zero, false (except the two flags set to true), Guid.Empty,
 * DateTime.MinValue, null or empty lists. Nothing here synchronizes access. The assembly attribute
 * maps the Crowd.Alerting.Controls namespace into the standard Xamarin.Forms XAML namespace, so
 * those controls can be used in XAML under the default prefix.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Crowd.Alerting.Controls")]
namespace Crowd.Alerting
{
    public partial class App : Application
    {
        public static bool NoPositionRetrieved = true;
        public static string PinForAbsolute = "";
        public static string AppID = "crowd.Alerting.Droid";
        public static SAFE_AlertDetail lastAlertDetail = new SAFE_AlertDetail();
        public static string currentMonitored = "";
        public static string TripLetter = "";
        /// <summary>
        /// Guid.Empty is the starting value, distinct from any generated trip ID.
        /// </summary>
        public static Guid TripID = Guid.Empty;
        public static bool TripStarted = false;
        public static SAFENetTrip TripElement = null;
        public static Constants.PageType CurrentPage = Constants.PageType.SPLASHPAGE;
        public static bool HaveKeepAlive = false;
        /// <summary>
        /// These lists start empty, not null, so enumerating them before they are filled does not
        /// throw.
        /// </summary>
        public static List<Languages> AllLanguages = new List<Languages>();
        public static List<PhonePrefix> AllPhonePrefixes = new List<PhonePrefix>();
        /// <summary>
        /// Both log timestamps start at DateTime.MinValue.
        /// </summary>
        public static DateTime dtLOGOldStart = DateTime.MinValue;
        public static DateTime dtLOGStart = DateTime.MinValue;
        public static bool IsDeveloperModeEnable = false;
        public static bool IsRootedJailBroken = false;
        public static bool ForceReloadMapOnSLChange = false;
        public static int UnreadedNotification = 0;
        public static int myKMRadius = 0;
        public static int myInitialKMRadius = 0;
        public static double LastLATCenterPoint = 0;
        public static double LastLONCenterPoint = 0;
        public static string CountryCode = "";
        public static int ToolbarHeight = 0;
        public static int ButtonBigHeight = 0;
        public static string AppModel = "";
        public static int CertifiedReliability = 0;
        public static bool AlreadyTappedMapPinPage = false;
        public static List<UserArea> UserAreas = new List<UserArea>();
        public static bool AlreadyRateApp = true;
        public static int TimeToRetryPosition = 2;
        public static string ProfileCertifiedRoleImage = "";
        /// <summary>
        /// Category result cached with the coordinates it was stored for; all three parts stay null
        /// until assigned.
        /// </summary>
        public static (double? Lat, double? Lon, AlertCategoryGetAll_OUT Categories) CategoriesGetAllMemory = (null, null, null);
        /// <summary>
        /// Members get the default values 0 through 4 in declaration order.
        /// </summary>
        public enum FacebookTrace
        {
            VIEWCONTENT,
            COMPLETEREGISTRATION,
            INITIATECHECKOUT,
            PURCHASED,
            STARTTRIAL,
        }
    }
}
