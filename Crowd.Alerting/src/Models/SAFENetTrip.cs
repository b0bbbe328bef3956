/*
 * Adds view-ready properties to a Trip for the SAFENet monitoring screens. They are computed on
 * each read from Trip's TripMonitoredStatus, EndDate, TrakingInfo, the missing-response flags and
 * HasOneSafe. Two of these drive most of the rest: Ended, which means EndDate is set, and
 * ViewAlert, which means an open trip has an alarm-like TrakingInfo or a missing response.
 * Together they decide colors, row height, labels and whether the position is shown. Only
 * LastPosition and CanSeePosition are stored here and set through SetProperty; the computed
 * properties raise nothing themselves, so views get new values only when they read them again.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class SAFENetTrip : Trip
    {
        
        public bool NotIsMonitored
        {
            get
            {
                return !IsMonitored;
            }
        }

        /// <summary>
        /// Statuses 1, 2 and 3 count as monitored. Status 0 counts only when HasOneSafe is set
        /// (IsSafeNetLite). Any other status is not monitored.
        /// </summary>
        public bool IsMonitored
        {
            get
            {
                return TripMonitoredStatus == 1 || TripMonitoredStatus == 2 || TripMonitoredStatus == 3 || IsSafeNetLite;
            }
        }


        /// <summary>
        /// Builds one '§'-terminated piece chosen by TripMonitoredStatus. Statuses 2 and 3 share a
        /// key. Any status outside 0 to 3 passes an empty string to GetFormattedStringByString.
        /// </summary>
        public FormattedString LblMonitored
        {
            get
            {
                string str = "";
                if (TripMonitoredStatus == 1)
                {
                    str += Language.GetStringWithCharByString("1SAFENET_TRIP_MONITORING_POLICE") + "§";
                }
                else if (TripMonitoredStatus == 2)
                {
                    str += Language.GetStringWithCharByString("1SAFENET_TRIP_MONITORING_POLICE_CERTIFIED") + "§";
                }
                else if (TripMonitoredStatus == 3)
                {
                    str += Language.GetStringWithCharByString("1SAFENET_TRIP_MONITORING_POLICE_CERTIFIED") + "§";
                }
                else if (TripMonitoredStatus == 0)
                {
                    str += Language.GetStringWithCharByString("1SAFENET_TRIP_MONITORING_ONLYLINKS") + "§";
                }
                return Language.GetFormattedStringByString(str);
            }
        }

        public string LblFollowerFullCount
        {
            get
            {
                return FollowerFullCount.ToString();
            }
        }

        /// <summary>
        /// Followers show for statuses 2 and 3 and the lite case; status 1 is monitored but hides
        /// them.
        /// </summary>
        public bool ViewFollower
        {
            get
            {
                return TripMonitoredStatus == 2 || TripMonitoredStatus == 3 || IsSafeNetLite;
            }
        }

        /// <summary>
        /// An open trip with no alert gives UserName, a space and the on-trip text. When ViewAlert
        /// holds or the trip has ended, the result is UserName alone.
        /// </summary>
        public string TitleFollower
        {
            get
            {
                return UserName + (ViewAlert ? "" : (!Ended ? " " + Language.GetStringByKey("1SAFENET_TRIP_USER_ONTRIP") : ""));
            }
        }

        /// <summary>
        /// An ended trip shows the ended text. Otherwise it shows the last-update label, a space
        /// and LastUpdateDate in its default ToString form.
        /// </summary>
        public string DescriptionFollower
        {
            get
            {
                string str = "";
                if (Ended)
                {
                    str = Language.GetStringByKey("1SAFENET_TRIP_ENDED");
                }
                else
                {
                    str = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_LASTUPDATE_HOURS") + " " + LastUpdateDate;
                }

                return str;
            }
        }

        /// <summary>
        /// Spans in order: the lead text (who follows if open, who travels if ended), a newline,
        /// then UserName in bold at Constants.Big. An ended trip adds span2 a second time and then
        /// the ended text.
        /// </summary>
        public FormattedString DescriptionTitle
        {
            get
            {
                FormattedString str = new FormattedString();

                 Span span1 = new Span
                {
                    Text = !Ended ? Language.GetStringByKey("1SAFENET_FOLLOWTRIP_WHOFOLLOW") + " " : Language.GetStringByKey("1SAFENET_FOLLOWTRIP_WHOTRIP") + " "
                };
                
                str.Spans.Add(span1);

                Span span2 = new Span
                {
                    Text = System.Environment.NewLine
                };
                str.Spans.Add(span2);

                Span span3 = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Constants.Big,
                    FontFamily = Constants.FontFace,
                    Text = UserName
                };
                str.Spans.Add(span3);

                if (Ended)
                {
                    str.Spans.Add(span2);

                    Span span4 = new Span
                    {
                        Text = " " + Language.GetStringByKey("1SAFENET_FOLLOWTRIP_ENDED")
                    };
                    str.Spans.Add(span4);
                }


                return str;
            }
        }

        /// <summary>
        /// Label, a newline, then LastUpdateDate in the same bold style as the user name in
        /// DescriptionTitle.
        /// </summary>
        public FormattedString DescriptionLastUpdate
        {
            get
            {
                FormattedString str = new FormattedString();

                Span span1 = new Span
                {
                    Text = Language.GetStringByKey("1SAFENET_FOLLOWTRIP_LASTUPDATE")
                };
                str.Spans.Add(span1);

                Span span2 = new Span
                {
                    Text = System.Environment.NewLine
                };
                str.Spans.Add(span2);

                Span span3 = new Span
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Constants.Big,
                    FontFamily = Constants.FontFace,
                    Text = LastUpdateDate.ToString()
                };
                str.Spans.Add(span3);

                return str;
            }
        }

        /// <summary>
        /// Open trips are light blue, or light red while ViewAlert holds. Ended trips are always
        /// light green.
        /// </summary>
        public Color ColorItem
        {
            get
            {
                if (!Ended)
                {
                    if (!ViewAlert)
                    {
                        return Constants.LightBlue;
                    }

                    return Constants.LightRed;

                }

                return Constants.RealLightGreen;
            }

        }

        /// <summary>
        /// Only open trips alert. It holds when TrakingInfo equals the name of LETTER_WRONG, ALARM
        /// or END_LETTER_WRONG, or when either missing-response flag is set. The comparison is an
        /// exact string match on the enum name, case included.
        /// </summary>
        public bool ViewAlert
        {
            get
            {
                if (!Ended)
                {
                    return TrakingInfo == Trip.InfoTrakingValues.LETTER_WRONG.ToString() || TrakingInfo == Trip.InfoTrakingValues.ALARM.ToString() || TrakingInfo == Trip.InfoTrakingValues.END_LETTER_WRONG.ToString() || MissingResponse || MissingCorrectResponse;
                }

                return false;
            }
        }


        /// <summary>
        /// LastPositionString reads its third '|'-separated field.
        /// </summary>
        string lastPosition = string.Empty;
        public string LastPosition
        {
            get { return lastPosition; }

            set
            {
                SetProperty(ref lastPosition, value);
            }
        }

        bool canSeePosition = false;
        /// <summary>
        /// Set from outside. It raises the open, non-alert row height in SizeItem and enables
        /// ViewPosition.
        /// </summary>
        public bool CanSeePosition { 
            get { return canSeePosition; }
            set
            {
                SetProperty(ref canSeePosition, value);
            }
        }

        FormattedString lastPositionString = string.Empty;
        /// <summary>
        /// LastPosition must not be null here because Split is called on it. For example, "a|b|c"
        /// shows the label followed by "c".
        /// </summary>
        public FormattedString LastPositionString
        {
            get
            {
                // LastPosition is split on '|' and the third field is shown. A value with fewer
                // than three fields shows nothing.
                return Language.GetFormattedStringByString(Language.GetStringByKey("1SAFENET_TRIP_MONITORING_LASTPOSITION") + "§" + (LastPosition.Split('|').Length > 2 ? LastPosition.Split('|')[2] : ""));
            }
        }

        /// <summary>
        /// Ended trips get 150. Open trips without an alert get 170, or 140 without CanSeePosition.
        /// Open trips with an alert get 220, or 310 when CanCloseFollow holds: EndDate is null on
        /// an open trip, so the test reduces to !CanCloseFollow.
        /// </summary>
        public int SizeItem
        {
            get
            {
               if (!Ended)
               {
                    if (!ViewAlert)
                    {
                        return (CanSeePosition ? 170 : 140);
                    }
                    else
                    {
                        return (!CanCloseFollow || EndDate != null ? 220 : 310);
                    }
               }

               return 150;
            }
        }

        /// <summary>
        /// Any ended trip can close. An open trip can close only in the lite case with ALARM,
        /// END_LETTER_WRONG or MissingResponse; LETTER_WRONG and MissingCorrectResponse never allow
        /// it.
        /// </summary>
        public bool CanCloseFollow
        {
            get
            {
               return ((TrakingInfo == Trip.InfoTrakingValues.ALARM.ToString() || TrakingInfo == Trip.InfoTrakingValues.END_LETTER_WRONG.ToString() || MissingResponse) && IsSafeNetLite) || EndDate != null;
            }
        }

        public bool Ended
        {
            get
            {
               return EndDate != null;
            }
        }

        public bool NotEnded
        {
            get
            {
                return !Ended;
            }
        }

        /// <summary>
        /// Shown only on open trips, either because of an alert or because CanSeePosition was
        /// granted.
        /// </summary>
        public bool ViewPosition
        {
            get
            {
               return !Ended && (ViewAlert || CanSeePosition);
            }
        }

        /// <summary>
        /// Ended is not checked here; ended trips have ViewAlert false and so get Blue.
        /// </summary>
        public Color ViewPositionColor
        {
            get
            {
                if (!ViewAlert)
                {
                    return Constants.Blue;
                }

                return Constants.LightRed;
            }
        }

        /// <summary>
        /// The missing-response text is chosen first, with MissingResponse taking priority over
        /// MissingCorrectResponse. A matching TrakingInfo then overwrites it. The result is empty
        /// when nothing matches, and unlike ViewAlert it ignores Ended.
        /// </summary>
        public string AlertMessage
        {
            get
            {
                string strMessage = "";

                if (MissingResponse)
                {
                    strMessage = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_NOPOSITION");
                }
                else if (MissingCorrectResponse)
                {
                    strMessage = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_NORESPONSE");
                }

                if (TrakingInfo == Trip.InfoTrakingValues.LETTER_WRONG.ToString())
                {
                    strMessage = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_LETTERWRONG");
                }
                else if (TrakingInfo == Trip.InfoTrakingValues.ALARM.ToString())
                {
                    strMessage = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARMUSER");
                }
                else if (TrakingInfo == Trip.InfoTrakingValues.END_LETTER_WRONG.ToString())
                {
                    strMessage = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_TRIPENDED_WRONG");
                }

                return strMessage;
            }
        }

        /// <summary>
        /// Lite means HasOneSafe with status 0. This makes IsMonitored and ViewFollower true for
        /// status 0.
        /// </summary>
        public bool IsSafeNetLite
        {
            get
            {
                return HasOneSafe && TripMonitoredStatus == 0;
            }
        }
    }
}
