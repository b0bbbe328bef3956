/*
 * Display layer over MonitoringApp that turns its state into localized text, colours, visibility
 * flags and row heights for a monitoring list item. Most getters derive from the base Status
 * string and Complete value, plus the configuration's Code, EnableConsole, ConfigRoles, NotifyTo
 * and NotifyWhen. A few setters hold UI-only state: timer texts, which view is active, the
 * letter-expiry flag and the last position. Derived getters have no setters of their own, so after
 * base data changes callers use UpdateUI to make bindings re-read everything. Status is matched
 * against StatusValues member names as strings.
 */
using System;
using System.Linq;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringAppView : MonitoringApp
    {
        /// <summary>
        /// Public backing field of TimePressLetterExpired; only writes through the property go via
        /// SetProperty.
        /// </summary>
        public bool timePressLetterExpired;

        /// <summary>
        /// Public backing fields of ActiveFirstViewTrip and ActiveSecondViewTrip; the second also
        /// gates ViewCodeCheck, ViewBtnCheck and SecondViewColorText.
        /// </summary>
        public bool activeFirstViewTrip;
        public bool activeSecondViewTrip;

        /// <summary>
        /// Countdown text shown while waiting for the letter press, set through
        /// TimerPressLetterUpdating.
        /// </summary>
        public string timerPressLetterUpdating = "";
        public string TimerPressLetterUpdating
        {
            get
            {
                return timerPressLetterUpdating;
            }
            set
            {
                SetProperty(ref timerPressLetterUpdating, value);
            }
        }
        /// <summary>
        /// Picks the not-confirmed label by confirmation mode: MonitoringConfig.Code true selects
        /// the letter wording, false selects the button wording.
        /// </summary>
        public string TextNotConfirmed
        {
            get
            {
                if (!MonitoringConfig.Code)
                    return Language.GetStringByKey("MONITORING_TRIP_BTN_NOTCONFIRMED");
                else
                    return Language.GetStringByKey("MONITORING_TRIP_LETTER_NOTCONFIRMED");
            }
        }
        /// <summary>
        /// True only in letter mode with the second view active.
        /// </summary>
        public bool ViewCodeCheck
        {
            get
            {
                return MonitoringConfig.Code && ActiveSecondViewTrip;
            }
        }
        /// <summary>
        /// Button-mode counterpart of ViewCodeCheck, so at most one of the two is true at a time,
        /// and both are false while the second view is inactive.
        /// </summary>
        public bool ViewBtnCheck
        {
            get
            {
                return !MonitoringConfig.Code && ActiveSecondViewTrip;
            }
        }
        /// <summary>
        /// Same mode switch as TextNotConfirmed, applied to the seconds-left-to-confirm wording.
        /// </summary>
        public string TextToConfirmInTime
        {
            get
            {
                if (!MonitoringConfig.Code)
                    return Language.GetStringByKey("MONITORING_TRIP_SECONDS_TO_CONFIRM");
                else
                    return Language.GetStringByKey("MONITORING_TRIP_SECONDSPRESSLETTER");
            }
        }
        
        
        /// <summary>
        /// Shows the confirm-in-time hint only in letter mode and only while the letter-press time
        /// has not expired.
        /// </summary>
        public bool ViewIndicationForConfirmInTime
        {
            get
            {
                return MonitoringConfig.Code && TimePressLetterNotExpired;
            }
        }
        /// <summary>
        /// Raw timer text, expected to hold whole seconds; the TimerTripUpdating getter reformats
        /// it for display.
        /// </summary>
        public string timerTripUpdating = "";
        /// <summary>
        /// Text that does not parse as an integer gives an empty string. Values up to 60 are shown
        /// as the plain number. Above 60, the value is shown as mm:ss built from the TimeSpan's
        /// Minutes and Seconds components. Example: "45" gives "45", "60" gives "60", "125" gives
        /// "02:05", and "3725" also gives "02:05" because hours are not part of the output.
        /// </summary>
        public string TimerTripUpdating
        {
            get
            {
                int seconds;
                if (int.TryParse(timerTripUpdating, out seconds))
                {
                    // Decimal division keeps the fraction, so exactly 60 seconds is not above 1
                    // and stays in plain-seconds form.
                    if (seconds / 60M > 1M)
                    {
                        TimeSpan t = TimeSpan.FromSeconds(seconds);
                        return t.Minutes.ToString().PadLeft(2, '0') + ":" + t.Seconds.ToString().PadLeft(2, '0');
                    }
                    else
                        return seconds.ToString();
                }
                else
                    return "";
            }
            set
            {
                SetProperty(ref timerTripUpdating, value);
            }
        }

        public bool TimePressLetterExpired
        {
            get
            {
                return timePressLetterExpired;
            }
            set
            {
                SetProperty(ref timePressLetterExpired, value);
            }
        }

        public bool TimePressLetterNotExpired
        {
            get
            {
                return !TimePressLetterExpired;
            }
        }

        public string LblLastUpdate
        {
            get
            {
                return LastUpdate.ToString();
            }
        }

        public bool ActiveFirstViewTrip
        {
            get
            {
                return activeFirstViewTrip;
            }
            set
            {
                SetProperty(ref activeFirstViewTrip, value);
            }
        }
        /// <summary>
        /// Text colour for the first view tab: white when active, light gray otherwise;
        /// SecondViewColorText applies the same rule to the second tab.
        /// </summary>
        public Color FirstViewColorText
        {
            get
            {
                if (ActiveFirstViewTrip)
                    return Constants.White;
                else
                    return Constants.LightGray2;
            }
        }
        public Color SecondViewColorText
        {
            get
            {
                if (ActiveSecondViewTrip)
                    return Constants.White;
                else
                    return Constants.LightGray2;
            }
        }
        /// <summary>
        /// Letter indicator colour: light red once the press time has expired, light sugar blue
        /// before that.
        /// </summary>
        public Color SLLetterExpired
        {
            get
            {
                if (TimePressLetterExpired)
                    return Constants.LightRed;
                else
                    return Constants.LightSugarBlue;
            }
        }
        public bool ActiveSecondViewTrip
        {
            get
            {
                return activeSecondViewTrip;
            }
            set
            {
                SetProperty(ref activeSecondViewTrip, value);
            }
        }

        public bool NotIsMonitored
        {
            get
            {
                return !IsMonitored;
            }
        }

        /// <summary>
        /// Returns false only when all of these hold: the console is disabled, no role has typology
        /// MONITOR, and NotifyTo is neither NEAR nor LINK. Any one failing makes the trip count as
        /// monitored. Example: console off, no MONITOR role and NotifyTo LINK gives true.
        /// </summary>
        public bool IsMonitored
        {
            get
            {
                // ConfigRoles is read only when the console is disabled, and Any needs it to be
                // non-null there.
                if (!MonitoringConfig.EnableConsole)
                    if (!MonitoringConfig.ConfigRoles.Any(x => x.Typology == MonitoringConfigRoleApp.TipologyValues.MONITOR.ToString()))
                        if (MonitoringConfig.NotifyTo != MonitoringConfigApp.NotifiyToValues.NEAR.ToString())
                            if (MonitoringConfig.NotifyTo != MonitoringConfigApp.NotifiyToValues.LINK.ToString())
                                return false;
                return true;
            }
        }

        /// <summary>
        /// Builds one marked-up string of up to two parts, each followed by '§', and passes it to
        /// Language.GetFormattedStringByString. On the monitor side, police (console) wins over
        /// certified; on the user side, near wins over link. If nothing matches, the empty string
        /// is passed.
        /// </summary>
        public FormattedString LblMonitored
        {
            get
            {
                string s=          "";
                if (MonitoringConfig.EnableConsole)
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_POLICE") + "§";
                else if (MonitoringConfig.ConfigRoles.Any(x => x.Typology == MonitoringConfigRoleApp.TipologyValues.MONITOR.ToString()))
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_CERTIFIED") + "§";

                if (MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.NEAR.ToString())
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_NEAR") + "§";
                else if (MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString())
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_LINK") + "§";

                return Language.GetFormattedStringByString(s);
            }
        }

        /// <summary>
        /// Same monitor-side choice as LblMonitored, returned as plain text without the '§' marker;
        /// empty when neither case applies.
        /// </summary>
        public string LblMonitoredByMonitor
        {
            get
            {
                string s = "";
                if (MonitoringConfig.EnableConsole)
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_POLICE");
                else if (MonitoringConfig.ConfigRoles.Any(x => x.Typology == MonitoringConfigRoleApp.TipologyValues.MONITOR.ToString()))
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_CERTIFIED");
                return s;
            }
        }

        /// <summary>
        /// User-side counterpart: the near or link text, empty for any other NotifyTo value.
        /// </summary>
        public string LblMonitoredByUser
        {
            get
            {
                string s = "";
                if (MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.NEAR.ToString())
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_NEAR");
                else if (MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString())
                    s += Language.GetStringWithCharByString("MONITORING_MONITOR_LINK");
                return s;
            }
        }
        /// <summary>
        /// Count of warned followers as text; LblFollowerFullActiveCount gives the active count the
        /// same way.
        /// </summary>
        public string LblFollowerFullCount
        {
            get
            {
                return (FollowerWarned).ToString();
            }
        }

        public string LblFollowerFullActiveCount
        {
            get
            {
                return (FollowerActive).ToString();
            }
        }

        /// <summary>
        /// Highlights the item in light red when no follower is active, meaning a count of zero or
        /// below.
        /// </summary>
        public Color ActiveFollowerBackColor
        {
            get
            {
                if (FollowerActive <= 0)
                    return Constants.LightRed;
                else
                    return Color.Transparent;
            }
        }

        /// <summary>
        /// Follower details apply only when notifications go to near or linked users and are sent
        /// for all events, not just errors.
        /// </summary>
        public bool ViewFollower
        {
            get
            {
                return (MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.NEAR.ToString()
                    || MonitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString()) &&
                    MonitoringConfig.NotifyWhen == MonitoringConfigApp.NotifyWhenValues.ALL.ToString();
            }
        }
        /// <summary>
        /// Status line for followers: the ended text once Complete has a value; otherwise the
        /// last-update label, a space and LastUpdate.
        /// </summary>
        public string DescriptionFollower
        {
            get
            {
                string s = "";
                if (Ended)
                    s = Language.GetStringByKey("MONITORING_TRIP_ENDED");
                else
                    s = Language.GetStringByKey("MONITORING_TRIP_MONITORING_LASTUPDATE_HOURS") + " " + LastUpdate.ToString();
                return s;
            }
        }
        /// <summary>
        /// Three spans: a heading with a trailing space (who is following while running, whose trip
        /// once ended), a line break, and the bold username in the SubTitle_White style. That
        /// resource key must exist in Application.Current.Resources, or the lookup throws.
        /// </summary>
        public FormattedString DescriptionTitle
        {
            get
            {
                FormattedString descriptionTitle = new FormattedString();
                Span title = new Span();
                if (!Ended)
                    title.Text = Language.GetStringByKey("MONITORING_FOLLOWTRIP_WHOFOLLOW") + " ";
                else
                    title.Text = Language.GetStringByKey("MONITORING_FOLLOWTRIP_WHOTRIP") + " ";
                descriptionTitle.Spans.Add(title);
                Span space1 = new Span();
                space1.Text = System.Environment.NewLine;
                descriptionTitle.Spans.Add(space1);
                Span name = new Span { Style = (Style)Application.Current.Resources["SubTitle_White"], FontAttributes = FontAttributes.Bold };
                name.Text = Username;
                descriptionTitle.Spans.Add(name);
                return descriptionTitle;
            }
        }
        /// <summary>
        /// Same three-span layout as DescriptionTitle for the last-update time, using the
        /// Medium_Description_White style.
        /// </summary>
        public FormattedString DescriptionLastUpdate
        {
            get
            {
                FormattedString descriptionLastUpdate = new FormattedString();
                Span lastUpdate = new Span();
                lastUpdate.Text = Language.GetStringByKey("1SAFENET_FOLLOWTRIP_LASTUPDATE");
                descriptionLastUpdate.Spans.Add(lastUpdate);
                Span space1 = new Span();
                space1.Text = System.Environment.NewLine;
                descriptionLastUpdate.Spans.Add(space1);
                Span lastUpdateThat = new Span { Style = (Style)Application.Current.Resources["Medium_Description_White"], FontAttributes = FontAttributes.Bold };
                lastUpdateThat.Text = LastUpdate.ToString();
                descriptionLastUpdate.Spans.Add(lastUpdateThat);
                return descriptionLastUpdate;
            }
        }
        /// <summary>
        /// Heading, a line break and the bold next-confirmation time in the Info_White style.
        /// </summary>
        public FormattedString TextNextConfirm
        {
            get
            {
                FormattedString textNextConfirm = new FormattedString();
                Span text = new Span();
                text.Text = Language.GetStringByKey("MONITORING_NEXT_CONFIRM");
                textNextConfirm.Spans.Add(text);
                Span space1 = new Span();
                space1.Text = System.Environment.NewLine;
                textNextConfirm.Spans.Add(space1);
                Span time = new Span() { Style = (Style)Application.Current.Resources["Info_White"], FontAttributes = FontAttributes.Bold };
                // The next confirmation time is the last answer time, or Start if there is none,
                // plus RequestTime plus the SAFENET_TRIP_ANSWER_TIME_TIMER parameter, all in
                // seconds. Example: Start 10:00:00, no answer yet, RequestTime 300 and a parameter
                // of 30 give 10:05:30.
                time.Text = (DateLastAnswer ?? Start).AddSeconds(RequestTime + Alerting.Helpers.Settings.GetParameterValueInt("SAFENET_TRIP_ANSWER_TIME_TIMER")).ToString();
                textNextConfirm.Spans.Add(time);
                return textNextConfirm;
            }
        }
        /// <summary>
        /// Item colour by state: ended trips are light green. Running trips in alert are orange for
        /// MISSING_POSITION and light red for other alert statuses. Running trips without an alert
        /// are light blue.
        /// </summary>
        public Color ColorItem
        {
            get
            {
                if (!Ended)
                {
                    if (ViewAlert)
                        if (Status == StatusValues.MISSING_POSITION.ToString())
                            return Color.Orange;
                        else
                            return Constants.LightRed;
                    else
                        return Constants.LightBlue;
                }
                else
                    return Constants.RealLightGreen;
            }
        }
        /// <summary>
        /// True for every ended trip; for a running trip, true only when Status is
        /// ANSWER_CODE_WRONG, ALARM, END_CODE_WRONG, MISSING_POSITION or MISSING_RESPONSE.
        /// </summary>
        public bool ViewAlert
        {
            get
            {
                if (!Ended)
                    return Ended || Status == StatusValues.ANSWER_CODE_WRONG.ToString() || Status == StatusValues.ALARM.ToString() || Status == StatusValues.END_CODE_WRONG.ToString() || Status == StatusValues.MISSING_POSITION.ToString() || Status == StatusValues.MISSING_RESPONSE.ToString();
                else
                    return true;
            }
        }
        /// <summary>
        /// Pipe-separated position text; LastPositionString reads its third field.
        /// </summary>
        private string lastPosition = string.Empty;

        public string LastPosition
        {
            get
            {
                return lastPosition;
            }
            set
            {
                SetProperty(ref lastPosition, value);
            }
        }

        private FormattedString lastPositionString = string.Empty;

        /// <summary>
        /// Whether the position may be shown for a running trip; feeds ViewPosition and SizeItem.
        /// </summary>
        private bool canSeePosition;

        public bool CanSeePosition
        {
            get
            {
                return canSeePosition;
            }
            set
            {
                SetProperty(ref canSeePosition, value);
            }
        }

        /// <summary>
        /// Joins the last-position label and the third '|'-separated field of LastPosition with
        /// '§'. Example: "a|b|Main St" yields the label and "Main St". Text without '|' gives an
        /// empty field. Text containing '|' must have at least three fields, because index 2 is
        /// read.
        /// </summary>
        public FormattedString LastPositionString
        {
            get
            {
                return Language.GetFormattedStringByString(Language.GetStringByKey("1SAFENET_TRIP_MONITORING_LASTPOSITION") + "§" + (LastPosition.Contains("|") ? LastPosition.Split('|')[2] : ""));
            }
        }

        /// <summary>
        /// Row height per state: 150 for ended trips. Running trips without an alert get 160, or
        /// 190 when the position can be seen. Alerts get 240, or 330 when the follow can be closed.
        /// </summary>
        public int SizeItem
        {
            get
            {
                if (Ended)
                {
                    return 150;
                }
                else if (!ViewAlert)
                {
                    if (!CanSeePosition)
                        return 160;
                    else
                        return 190;
                }
                else
                {
                    // Complete has no value in this branch, so only CanCloseFollow decides between
                    // 330 and 240.
                    if (CanCloseFollow && !Complete.HasValue)
                        return 330;
                    else
                        return 240;
                }
            }
        }
        /// <summary>
        /// A follow can be closed once the trip is complete. While running, it can be closed only
        /// for ALARM, END_CODE_WRONG or MISSING_RESPONSE, and only with the console disabled, so
        /// MISSING_POSITION and ANSWER_CODE_WRONG alerts cannot be closed here.
        /// </summary>
        public bool CanCloseFollow
        {
            get
            {
                if (Complete.HasValue)
                    return true;
                else
                    return (Status == StatusValues.ALARM.ToString() || Status == StatusValues.END_CODE_WRONG.ToString() || Status == StatusValues.MISSING_RESPONSE.ToString()) && !MonitoringConfig.EnableConsole;
            }
        }
        /// <summary>
        /// A trip counts as ended exactly when the base Complete value is set, and every
        /// ended-dependent getter here goes through this property.
        /// </summary>
        public bool Ended
        {
            get
            {
                return Complete.HasValue;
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
        /// Position is offered only for running trips that are in alert or whose position may be
        /// seen.
        /// </summary>
        public bool ViewPosition
        {
            get
            {
                return !Ended && (ViewAlert || CanSeePosition);
            }
        }
        /// <summary>
        /// Light red whenever ViewAlert is true, which includes every ended trip; blue otherwise.
        /// </summary>
        public Color ViewPositionColor
        {
            get
            {
                if (ViewAlert)
                    return Constants.LightRed;
                else
                    return Constants.Blue;
            }
        }
        /// <summary>
        /// Ended trips get the ended text. For running trips, each alert status maps to its own
        /// key, and any other status leaves the message empty.
        /// </summary>
        public string AlertMessage
        {
            get
            {
                string msg = "";
                if (Ended)
                    msg = Language.GetStringByKey("MONITORING_FOLLOWTRIP_ENDED");
                else
                {
                    // The first two checks are separate ifs, but Status holds one value, so at
                    // most one branch in this method sets msg.
                    if (Status == StatusValues.MISSING_POSITION.ToString())
                        msg = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_NOPOSITION");
                    if (Status == StatusValues.MISSING_RESPONSE.ToString())
                        msg = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_NORESPONSE");
                    if (Status == StatusValues.ANSWER_CODE_WRONG.ToString())
                        msg = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_LETTERWRONG");
                    else if (Status == StatusValues.ALARM.ToString())
                        msg = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARMUSER");
                    else if (Status == StatusValues.END_CODE_WRONG.ToString())
                        msg = Language.GetStringByKey("1SAFENET_TRIP_MONITORING_ALARM_TRIPENDED_WRONG");
                }
                return msg;
            }
        }
        
        /// <summary>
        /// Passing null signals that all properties changed, so bound views re-read every derived
        /// getter after base data or config changes.
        /// </summary>
        public void UpdateUI()
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Status arrives as a string and is compared with these member names through ToString, so
        /// renaming a member breaks matching with incoming values.
        /// </summary>
        public enum StatusValues
        {
            START,
            ANSWER_OK,
            ANSWER_CODE_WRONG,
            ANSWER_CODE_OK,
            END_OK,
            END_CODE_WRONG,
            END_CODE_OK,
            END_FORCED,
            ALARM,
            MISSING_POSITION,
            MISSING_RESPONSE
        }
    }
}
