/*
 * Client-side state of a monitored trip, bound to the UI, covering timing, follower counts,
 * letter-check and keep-alive flags, and display text and colors. Settable members notify through
 * SetProperty. Computed members such as the colors, labels and TimePressLetterNotExpired never
 * notify on their own, so UpdateUI must be called after their sources change for bound views to
 * refresh. ConvertTOKeepAlive and ConvertTOSAFENet pass the trip through the base class's string
 * conversion to produce the protocol-specific trip types.
 */
using System;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class Trip : BaseNotifyModel
    {
        public string ID { get; set; }

        public string IDUser { get; set; }

        public string SelectedLetter { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        // Valore di stato del viaggio
        public int TripMonitoredStatus { get; set; }

        private DateTime lastUpdateDate;

        /// <summary>
        /// LblLastUpdate depends on this value but is not notified when it changes.
        /// </summary>
        public DateTime LastUpdateDate
        { get => lastUpdateDate; set => SetProperty(ref lastUpdateDate, value); }


        // Valore utilizzato dai vari protocolli
        public bool HasOneSafe { get; set; }

        public string UserName { get; set; }

        public string Tipology { get; set; }

        // Valore per controllare se deve richiedere un check durante il viaggio
        private int timeToRequestCheck;
        /// <summary>
        /// Notifies through SetProperty; no unit is defined here, so callers must agree on one.
        /// </summary>
        public int TimeToRequestCheck
        {
            get => timeToRequestCheck; set => SetProperty(ref timeToRequestCheck, value);
        }
        // Valore utilizzato dal protocollo KeepAlive
        private bool missingResponse;
        // Valore utilizzato dal protocollo KeepAlive
        public bool MissingResponse
        {
            get => missingResponse; set => SetProperty(ref missingResponse, value);
        }

        // Valore utilizzato dal protocollo KeepAlive
        private bool missingCorrectResponse;

        // Valore utilizzato dal protocollo KeepAlive
        public bool MissingCorrectResponse
        {
            get => missingCorrectResponse;
            set => SetProperty(ref missingCorrectResponse, value);
        }

        // Valore per la SafeNet
        public int follower = 0;
        public int Follower
        {
            get => follower;
            set => SetProperty(ref follower, value);
        }

        /// <summary>
        /// The public backing fields here and below can be written directly, which skips
        /// SetProperty and so raises no notification.
        /// </summary>
        public int followerFullCount = 0;
        public int FollowerFullCount
        {
            get => followerFullCount;
            set => SetProperty(ref followerFullCount, value);
        }

        /// <summary>
        /// Nullable backing field that starts at 0 but can be set to null through the property.
        /// </summary>
        public Nullable<int> followerFullActiveCount = 0;
        public Nullable<int> FollowerFullActiveCount
        {
            // Null reads back as 0, yet the property stays int?, so its setter still accepts null.
            get => followerFullActiveCount.GetValueOrDefault();
            set => SetProperty(ref followerFullActiveCount, value);
        }
        /// <summary>
        /// Always yields a number string: a stored null gives "0", and a stored 3 gives "3".
        /// </summary>
        public String LblFollowerFullActiveCount
        {
            get => FollowerFullActiveCount.GetValueOrDefault().ToString();
        }

        public enum InfoTrakingValues
        {
            START = 0,
            LETTER_OK = 1,
            LETTER_WRONG = 2,
            ALARM = 3,
            SIMPLE_TRAKING = 4,
            END_LETTER_WRONG = 5,
            END = 6
        }

        public string trakingInfo = string.Empty;
        public string TrakingInfo
        {
            get => trakingInfo; set => SetProperty(ref trakingInfo, value);
        }

        public string timerPressLetterUpdating = "";
        public string TimerPressLetterUpdating
        {
            get => timerPressLetterUpdating;
            set => SetProperty(ref timerPressLetterUpdating, value);
        }

        public string timerTripUpdating = "";
        public string TimerTripUpdating
        {
            get => timerTripUpdating;
            set => SetProperty(ref timerTripUpdating, value);
        }

        public bool timePressLetterExpired = false;
        public bool TimePressLetterExpired
        {
            get => timePressLetterExpired;
            set => SetProperty(ref timePressLetterExpired, value);
        }

        /// <summary>
        /// Tipology is stored as a string, so comparing it with these values needs an explicit
        /// conversion.
        /// </summary>
        public enum TipologyValues
        {
            // Valore utilizzato per indicare protocollo SAFENET
            SAFENET = 0,

            // Valore utilizzato per indicare protocollo KeepAlive
            KEEPALIVE = 1,
        }

        public class SAFENetType
        {
            // Valore di stato del viaggio
            public int TripMonitoredStatus { get; set; }

            // Valore per la Protezione Civile del protocollo SAFENet
            public int NumberFollower { get; set; }

            // Valore per tutti utilizzato dal protocollo SAFENet (non solo protZ.Civile)
            public bool Has1Safe { get; set; }
        }

        /// <summary>
        /// Only the inverse of TimePressLetterExpired, and not notified when that value changes.
        /// </summary>
        public bool TimePressLetterNotExpired
        {
            get => !TimePressLetterExpired;
        }

        public string LblLastUpdate
        {
            // Uses DateTime.ToString(), so the text follows the current culture; an unset date
            // shows DateTime's default value.
            get => LastUpdateDate.ToString();
        }


        public bool activeFirstViewTrip = false;
        public bool ActiveFirstViewTrip
        {
            get => activeFirstViewTrip;
            set => SetProperty(ref activeFirstViewTrip, value);
        }
        /// <summary>
        /// LightGray2 while the first view is inactive and White while it is active; it refreshes
        /// only through UpdateUI.
        /// </summary>
        public Color FirstViewColorText
        {
            get => !ActiveFirstViewTrip ? Constants.LightGray2 : Constants.White;
        }

        public Color SecondViewColorText
        {
            get => !ActiveSecondViewTrip ? Constants.LightGray2 : Constants.White;
        }
        /// <summary>
        /// LightSugarBlue until the letter press time expires, then LightRed.
        /// </summary>
        public Color SLLetterExpired
        {
            get => !TimePressLetterExpired ? Constants.LightSugarBlue : Constants.LightRed;
        }

        public bool activeSecondViewTrip = false;
        public bool ActiveSecondViewTrip
        {
            get => activeSecondViewTrip;
            set => SetProperty(ref activeSecondViewTrip, value);
        }

        /// <summary>
        /// A null property name tells INotifyPropertyChanged listeners that every property changed.
        /// This is how the computed colors and labels get refreshed.
        /// </summary>
        public void UpdateUI()
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Copies by round trip rather than by reference, so later changes to this trip do not
        /// reach the result.
        /// </summary>
        public KeepAliveTrip ConvertTOKeepAlive()
        {
            return FromJsonString<KeepAliveTrip>(ToJsonString());
        }

        public SAFENetTrip ConvertTOSAFENet()
        {
            return FromJsonString<SAFENetTrip>(ToJsonString());
        }
    }
}
