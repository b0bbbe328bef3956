using Crowd.Alerting.Helpers;
using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Rappresenta la disponibilità di un Social Trip
    /// </summary>
    public class KeepAliveTrip : Trip
    {
        /// <summary>
        /// What will show on details page: it's a countdown to next timerTripUpdating (secs)
        /// </summary>
        public String TimerTripUpdating
        {
            // The view shows mm:ss only above 60 seconds. For example, 125 becomes "02:05", 60
            // stays "60", and 45 stays "45".
            get
            {
                int secs;
                if (int.TryParse(timerTripUpdating, out secs))
                {
                    // The cast to decimal keeps the fraction. With integer division, 61 to 119
                    // seconds would give 1 and fail the "> 1" test.
                    if (((decimal)secs / 60) > 1)
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(secs);
                        // ts.Minutes drops whole hours, so 3725 seconds shows as "02:05".
                        return ts.Minutes.ToString().PadLeft(2, '0') + ":" + ts.Seconds.ToString().PadLeft(2, '0');
                    }
                    else
                    { return secs.ToString(); }
                }
                else
                {
                    // Empty or non-numeric text shows nothing.
                    return "";
                }
            }
            set
            {
                SetProperty(ref timerTripUpdating, value);
            }
        }


        public string timerTripUpdating = "";
    }
}
