using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Services
{
    /// <summary>
    /// App-wide constants: server addresses, colours, font sizes, map pin ids and the screen
    /// identifiers used by the back-button handling.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Base address of the server, from the CROWD_ALERTING_SERVER environment variable,
        /// always ending in "/".
        /// </summary>
        public static string ServerAddress
        {
            get
            {
                var address = Environment.GetEnvironmentVariable("CROWD_ALERTING_SERVER");
                if (string.IsNullOrWhiteSpace(address))
                    address = "http://localhost:5080/";
                return address.EndsWith("/") ? address : address + "/";
            }
        }

        /// <summary>
        /// Format pattern for the REST calls and the server's files: {0} is the relative path.
        /// </summary>
        public static string RestUrl => ServerAddress + "{0}";

        /// <summary>
        /// Format pattern for the newer API calls: {0} is the relative path under api/.
        /// </summary>
        public static string NewRestUrl => ServerAddress + "api/{0}";

        /// <summary>
        /// HTML page a communication's body is placed into as {0}.
        /// </summary>
        public const string BaseCommunicationContent = "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><style>body {{ font-family: sans-serif; font-size: 15px; color: #333333; margin: 10px; }} img {{ max-width: 100%; }}</style></head><body>{0}</body></html>";

        public const bool OnEmulator = false;

        public const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public const uint SPEED_ANIMATION = 250;

        // Map pin ids
        public const string ID_MYPOS = "MYPOS";
        public const string ID_MYPLACE = "MYPLACE";
        public const string ID_CERTIFIEDPOSITION = "CERTIFIEDPOSITION";
        public const string ID_POI = "POI";
        public const string ID_MYCENTER = "MYCENTER";
        public const string ID_MYSEARCH = "MYSEARCH";

        // Font
        public const string FontFace = "sans-serif";
        public const double VeryExtraSmall = 10;
        public const double ExtraSmall = 12;
        public const double Small = 14;
        public const double Medium = 16;
        public const double MediumBig = 18;
        public const double Big = 20;
        public const double ExtraBig = 26;

        // Colours
        public static readonly Color White = Color.FromHex("#FFFFFF");
        public static readonly Color Black = Color.FromHex("#000000");
        public static readonly Color Transparent = Color.Transparent;
        public static readonly Color Blue = Color.FromHex("#1F3A68");
        public static readonly Color LightBlue = Color.FromHex("#1E88C8");
        public static readonly Color LightSugarBlue = Color.FromHex("#8FC9EA");
        public static readonly Color Red = Color.FromHex("#D32F2F");
        public static readonly Color LightRed = Color.FromHex("#E95B5B");
        public static readonly Color Gray = Color.FromHex("#808080");
        public static readonly Color LightGray = Color.FromHex("#D3D3D3");
        public static readonly Color LightGray2 = Color.FromHex("#F2F2F2");
        public static readonly Color DarkGreen = Color.FromHex("#1B7F3B");
        public static readonly Color LightGreen = Color.FromHex("#4CAF50");
        public static readonly Color RealLightGreen = Color.FromHex("#C8E6C9");

        public enum PageType
        {
            SPLASHPAGE,
            LOGIN,
            LOGINSTEP1,
            MAP,
            MENUSX,
            MENUDX,
            MENUOPTIONS,
            MENUPROFILE,
            MENUZONE,
            MENUMYALERT,
            MENUSTAR,
            ALERTDETAILS,
            SEARCHRESULTS,
            COMMUNICATION,
            COMMUNICATIONDETAILS,
            NEWALERT,
            SUBCATEGORY,
            MONITORING,
            TESTLOCATION
        }

        public enum LocationType
        {
        }

        public enum LocationStatus
        {
        }

        public enum CategoryType
        {
        }
    }
}
