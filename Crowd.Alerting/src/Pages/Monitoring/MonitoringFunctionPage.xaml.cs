/*
 * Runs an active trip-monitoring session. On creation it loads a warning sound, starts an Android
 * foreground service, marks the trip as started and starts periodic timers. One timer counts down
 * to the next check-in request, one sends the position and checks the battery every GPSTime
 * seconds, and one refreshes follower state from the server at a growing interval. When the
 * countdown reaches RequestTime, the page shows the second view with a one-second answer timer,
 * and the user confirms with a button or by picking the code letter out of five. Server changes go
 * through UpdateTrip, and ClosePage stops everything and pops back to NewMapPage.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Plugin.Battery;
using Plugin.Geolocator;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    /// <summary>
    /// Pagina di monitoraggio dell'app
    /// </summary>
    public partial class MonitoringFunctionPage : BaseContentPage
	{

        /// <summary>
        /// Cache of the five letters shown for the code check. GetLetterForCheck builds it only
        /// while it is empty, and later calls get the same grid back.
        /// </summary>
        List<string> letterToView = new List<string>();

        /// <summary>
        /// Also the page's BindingContext. The constructor sets its Monitoring before calling
        /// Inizialize, which reads Monitoring, its MonitoringConfig and DateNextConfirmation.
        /// </summary>
        MonitoringViewModel ViewModel;

        /// <summary>
        /// Loaded once in Inizialize with the embedded mp3, and played by PlaySoundAlert only while
        /// the app is in the foreground.
        /// </summary>
        Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player;

        /// <summary>
        /// Number of answer-timer ticks allowed for a reply, read when the field initializes. With
        /// a value of 60, a CountTick of 45 shows "15" remaining.
        /// </summary>
        int TimeToAnswer = Settings.GetParameterValueInt("SAFENET_TRIP_ANSWER_TIME_TIMER");

        /// <summary>
        /// Timer di controllo visualizzazione lettera di attestazione
        /// </summary>
        SAFENETTimer timerCheckLetter;

        /// <summary>
        /// Timer di controllo ultima modifica viaggio
        /// </summary>
        SAFENETTimer timerUpdateTrip;

        /// <summary>
        /// Timer di timeout per la risposta
        /// </summary>
        SAFENETTimer answertimer;

        /// <summary>
        /// Timer di aggiornamento info follower
        /// </summary>
        SAFENETTimer timerUpdateFollowInfo;

        /// <summary>
        /// Push Object provenienti da un push di struttura
        /// </summary>
        PushObject ObjPush;

        /// <summary>
        /// Timer Aggiornamento Viaggi di Follow
        /// </summary>
        SAFENETTimer timerUpdateFollow;

        /// <summary>
        /// When true, the next tick of timerCheckLetter is handled as if RequestTime had been
        /// reached. UpdateTimerTrip sets it back to false after handling it.
        /// </summary>
        bool jumpTimeWaitAnswer = false;

        /// <summary>
        /// Letter most recently picked in ConfirmedLiveAndLetter. GetLetterForCheck leaves it out
        /// of the random decoys and, if it is not the code, places it in a slot other than the
        /// code's.
        /// </summary>
        string letterPressed = "";

        /// <summary>
        /// objPush is kept in ObjPush for CheckPushObj. A null value means the page was not opened
        /// from a push.
        /// </summary>
        public MonitoringFunctionPage (MonitoringAppView monitoringAppView, PushObject objPush = null)
		{
			InitializeComponent ();
			// The view model must exist, with Monitoring assigned, before Inizialize runs, because
			// the timer setup dereferences ViewModel.Monitoring.
			BindingContext = ViewModel = new MonitoringViewModel();
            ViewModel.Monitoring = monitoringAppView;
            this.ObjPush = objPush;
            Inizialize();
		}

        private void Inizialize()
        {
            // Records this page as current in App, the same way other pages identify themselves.
            App.CurrentPage = Constants.PageType.MONITORING;

            //CARICAMENTO SUONO DI AVVISO
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource is looked up in the assembly that defines App, using its manifest
            // resource name.
            Stream audioStream = assembly.GetManifestResourceStream("Crowd.Alerting.Sounds.beep_warning.mp3");
            player = CrossSimpleAudioPlayer.Current;
            player.Load(audioStream);

            // The foreground service is Android only, and ClosePage stops it on the same platform
            // check.
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IForegroundService>().StartService1SAFENET();
            }

            // App.TripStarted stays true until ClosePage sets it back to false.
            App.TripStarted = true;

            // Timers start before the overdue check. If the check passes, GoToAlarmState stops the
            // freshly started countdown at once.
            InizializeMonitoringTimer();

            if (ViewModel.Monitoring != null)
            {
                if (ViewModel.Monitoring.DateNextConfirmation.HasValue)
                {
                    // If DateNextConfirmation is 10:00 and the page opens at 10:05, the page goes
                    // straight to the expired alarm view instead of waiting for the countdown.
                    if (DateTime.Now >= ViewModel.Monitoring.DateNextConfirmation.Value)
                    {
                        GoToAlarmState();
                    }
                }
            }
        }

        /// <summary>
        /// Creates each periodic timer on first call, or restarts it if it already exists, then
        /// puts the UI back on the first (countdown) view.
        /// </summary>
        private void InizializeMonitoringTimer()
        {

            #region Timer Limit To Confirm Code
            // One-second timer whose every tick runs UpdateTimerTrip, so its CountTick acts as
            // elapsed seconds since the last restart.
            if (timerCheckLetter == null)
            {
                Action action1 = new Action(UpdateTimerTrip);
                timerCheckLetter = new SAFENETTimer(TimeSpan.FromSeconds(1), action1, "CHECK LETTER");
                timerCheckLetter.Start(true, true);
            }
            else
            {
                timerCheckLetter.Stop();
                timerCheckLetter.Start(true, true);
            }
            #endregion

            #region Update tempi di richiesta para
            if (timerUpdateFollowInfo == null)
            {
                // The tick pushes the server call onto Task.Run so the timer callback does not
                // wait for it. BackgroundUpdateFollowInfo then schedules its own next run.
                Action action2 = new Action(() =>
                {
                    Task.Run(() =>
                    {
                        //UPDATE UI FOLLOWER
                        BackgroundUpdateFollowInfo();
                    });
                });
                // Starting interval of five seconds. Each run of BackgroundUpdateFollowInfo
                // replaces this timer with one five seconds longer.
                timerUpdateFollowInfo = new SAFENETTimer(TimeSpan.FromSeconds(5), action2, "UPDATE FOLLOWER");
                timerUpdateFollowInfo.Start(false, true);
            }
            else
            {
                timerUpdateFollowInfo.Stop();
                timerUpdateFollow.Start(false, true);
            }
            #endregion

            #region Timer Update Trip
            if (timerUpdateTrip == null)
            {
                Action action = new Action(() =>
                {
                    // BackgroundTripActions is marshaled to the main thread. It starts the
                    // position update and reads battery state and ViewModel fields there.
                    Device.BeginInvokeOnMainThread(BackgroundTripActions);
                });

                //2019/10/15 - Avendo abilitato il campo GPS_TIME c'è un errore di /0 perchè l'attesa è a zero
                if (ViewModel.Monitoring.MonitoringConfig.GPSTime != 0)
                {
                    // When GPSTime is 0, no trip timer is created and timerUpdateTrip stays null.
                    // BackgroundUpdateFollowInfo then neither reschedules nor stops the follower
                    // timer.
                    timerUpdateTrip = new SAFENETTimer(TimeSpan.FromSeconds(ViewModel.Monitoring.MonitoringConfig.GPSTime), action, "UPDATE TRIP");
                    timerUpdateTrip.Start(true, true);
                }
            }
            else
            {
                timerUpdateTrip.Stop();
                timerUpdateTrip.Start(true, true);
            }
            #endregion

            // Back to the countdown view with the expired flag cleared. UpdateUI makes the new
            // flags visible.
            ViewModel.Monitoring.ActiveFirstViewTrip = true;
            ViewModel.Monitoring.ActiveSecondViewTrip = false;
            ViewModel.Monitoring.TimePressLetterExpired = false;
            ViewModel.Monitoring.UpdateUI();
        }

        private void BackgroundTripActions()
        {
            UpdateMonitoring updateConfig = new UpdateMonitoring
            {
                Code = null,
                IDMonitoring = ViewModel.Monitoring.ID,
                Tipology = UpdateMonitoring.UpdateType.UPDATEPOSITION
            };
            // A regular position report. UpdateTrip returns at once and does the request in a
            // background task, so the battery check below runs without waiting for it.
            UpdateTrip(updateConfig);

            #region AVVISO BASSA BATTERIA
            //BATTERIA
            try
            {
                // 20 is the fallback when the parameter is missing or not an integer. Any
                // exception from settings or the battery plugin is swallowed by the empty catch.
                int batteryLimit = 20;
                if (!int.TryParse(Settings.GetParameterValue("1SAFENET_BATTERY_LEVEL"), out batteryLimit))
                    batteryLimit = 20;

                //SE LA BATTERIA E' SOTTO IL LIMITE E SOTTO L'ULTIMO AVVISO BATTERIA
                if (CrossBattery.Current.RemainingChargePercent <= batteryLimit && CrossBattery.Current.RemainingChargePercent <= ViewModel.LastAlertBattery)
                {
                    //SE NON HO MAI ASSOCIATO IL VALORE AVVISO (INIZIO 100)
                    if (ViewModel.LastAlertBattery == 100)
                        ViewModel.LastAlertBattery = batteryLimit;

                    // Example with a limit of 20 and LastAlertBattery at 100: a charge of 18
                    // raises the alert and sets LastAlertBattery to 13. The next alert fires only
                    // at 13 or below and sets it to 8, so each further alert needs five more
                    // points of drain.
                    ViewModel.AlertBattery = true;
                    //ASSOCIO COME LIMITE PIU' BASSO L'ULTIMA VOLTA CHE SONO STATO AVVISATO
                    //IN QUESTO CASO FARO ALTRI 5% LA PROSSIMO AVVISO
                    ViewModel.LastAlertBattery = CrossBattery.Current.RemainingChargePercent - 5;
                }
            }
            catch { }
            #endregion
        }

        /// <summary>
        /// async void, started from Task.Run by the follower timer. It fetches the monitoring by
        /// ID, copies six server fields into the view model, then reschedules itself with a longer
        /// interval.
        /// </summary>
        private async void BackgroundUpdateFollowInfo()
        {
            // When m is null, the view model keeps its current values, but the rescheduling below
            // still runs.
            MonitoringApp m = await MonitoringViewModel.GetMonitoringById(ViewModel.Monitoring.ID);

            if (m != null)
            {
                ViewModel.Monitoring.Status = m.Status;
                ViewModel.Monitoring.FollowerActive = m.FollowerActive;
                ViewModel.Monitoring.FollowerWarned = m.FollowerWarned;
                ViewModel.Monitoring.Complete = m.Complete;
                ViewModel.Monitoring.LastUpdate = m.LastUpdate;
                ViewModel.Monitoring.MonitoringConfig = m.MonitoringConfig;
                ViewModel.Monitoring.UpdateUI();
            }

            //prendo il timespan precedente e aggiungo 5 (in caso viene incrementaot)
            if (timerUpdateFollowInfo != null && timerUpdateTrip != null)
            {
                //PRENDO IL TEMPO PRECEDENTE E AGGIUNGO 5
                Action action = new Action(() =>
                {
                    Task.Run(() =>
                    {
                        //UPDATE UI FOLLOWER
                        BackgroundUpdateFollowInfo();
                    });
                });

                // With GPSTime 30, the follower timer runs at intervals of 5, 10, 15, 20 and 25
                // seconds. At 25, updatedTime is 30, which is not below 30, so the refresh stops.
                var updatedTime = timerUpdateFollowInfo.timespan.Add(TimeSpan.FromSeconds(5));

                //se il tempo di updatefollow è inferiore del tempo del GpsTime
                if (updatedTime < timerUpdateTrip.timespan)
                {
                    //CREO NUOVO UPDATE CON PRECEDENTE TIMESPAN + 5
                    timerUpdateFollowInfo = new SAFENETTimer(updatedTime, action, "");
                    // The new timer replaces the field, so the next run grows from this interval.
                    timerUpdateFollowInfo.Start(false, true);
                }
                else
                {
                    // Once the growing interval would reach the trip-update interval, follower
                    // refresh ends. Position updates through UpdateTrip keep copying the same
                    // fields from each server reply.
                    timerUpdateFollowInfo.Stop();
                }
            }
        }

        /// <summary>
        /// If the page came from a MONITORING_ALERT push, it goes to the alarm view. For any push,
        /// Settings.LastPush is cleared.
        /// </summary>
        private void CheckPushObj()
        {
            if (ObjPush != null)
            {
                if (ObjPush.Type() == PushObject.PushType.MONITORING_ALERT)
                {
                    GoToAlarmState();
                }
                //elimino il push da settings altrimenti se ne genera uno nuovo 
                //e viene fatto il check indicando un alarme quando non è ancora scaduto il tempo
                Settings.LastPush = null;
            }
        }

        /// <summary>
        /// Called on every tick of timerCheckLetter. It either opens the check-in view or updates
        /// the remaining-seconds label.
        /// </summary>
        private void UpdateTimerTrip()
        {
            // This is an equality test on the tick count. For example, with RequestTime 300, tick
            // 300 opens the check, and tick 120 shows "180" through the else branch.
            if (timerCheckLetter.CountTick == ViewModel.Monitoring.RequestTime || jumpTimeWaitAnswer)
            {
                timerCheckLetter.Stop();

                // When codes are required, the letter grid path is used. Otherwise the same view
                // switch and answer timer are set up here, without letters.
                if (ViewModel.Monitoring.MonitoringConfig.Code)
                {
                    LoadForSelectLetter();
                }
                else
                {
                    ViewModel.Monitoring.ActiveFirstViewTrip = false;
                    ViewModel.Monitoring.ActiveSecondViewTrip = true;
                    ViewModel.Monitoring.TimePressLetterExpired = false;

                    // The answer timer is created on the first check. Later checks restart the
                    // existing timer from zero.
                    if (answertimer == null)
                    {
                        Action action2 = new Action(() => LoadTimerAnswer());
                        answertimer = new SAFENETTimer(TimeSpan.FromSeconds(1), action2, "");
                        answertimer.Start(true, true);
                    }
                    else
                    {
                        answertimer.Stop();
                        answertimer.Start(true, true);
                    }

                    ViewModel.Monitoring.UpdateUI();
                }
                // Cleared so that a forced jump fires only once.
                jumpTimeWaitAnswer = false;
            }
            else
            {
                // On the tick equal to RequestTime minus 5, the label is left as it was. With
                // RequestTime 300, tick 295 keeps showing "6".
                if (timerCheckLetter.CountTick != ViewModel.Monitoring.RequestTime - 5)
                    ViewModel.Monitoring.TimerTripUpdating = (ViewModel.Monitoring.RequestTime - timerCheckLetter.CountTick).ToString();
            }
        }

        /// <summary>
        /// Runs each second while waiting for an answer. With TimeToAnswer 60, ticks up to 59 show
        /// the seconds left, and tick 60 stops the timer, marks the time as expired and plays the
        /// warning sound.
        /// </summary>
        private void LoadTimerAnswer()
        {
            if (answertimer.CountTick >= TimeToAnswer)
            {
                answertimer.Stop();
                ViewModel.Monitoring.TimePressLetterExpired = true;
                ViewModel.Monitoring.UpdateUI();
                PlaySoundAlert();
            }
            else
            {
                ViewModel.Monitoring.TimerPressLetterUpdating = (TimeToAnswer - answertimer.CountTick).ToString();
            }
        }
        /// <summary>
        /// Switches to the check view, starts or restarts the answer timer, then fills
        /// LetterToCheck. UpdateUI runs again so the grid is drawn with the new letters.
        /// </summary>
        public void LoadForSelectLetter()
        {
            ViewModel.Monitoring.ActiveFirstViewTrip = false;
            ViewModel.Monitoring.ActiveSecondViewTrip = true;
            ViewModel.Monitoring.TimePressLetterExpired = false;
            ViewModel.Monitoring.UpdateUI();

            if (answertimer == null)
            {
                Action action2 = new Action(() => LoadTimerAnswer());
                answertimer = new SAFENETTimer(TimeSpan.FromSeconds(1), action2, "");
                answertimer.Start(true, true);
            }
            else
            {
                answertimer.Stop();
                answertimer.Start(true, true);
            }
            LoadLetterInGrid();
            ViewModel.Monitoring.UpdateUI();
        }

        /// <summary>
        /// Stops both countdowns and shows the check view already in the expired state. When codes
        /// are required, the letter grid is loaded as well.
        /// </summary>
        public void GoToAlarmState()
        {
            if (ViewModel.Monitoring != null)
            {
                // Null-conditional calls are needed because answertimer does not exist until the
                // first check view has opened.
                timerCheckLetter?.Stop();
                answertimer?.Stop();
                ViewModel.Monitoring.ActiveFirstViewTrip = false;
                ViewModel.Monitoring.ActiveSecondViewTrip = true;
                ViewModel.Monitoring.TimePressLetterExpired = true;
                if (ViewModel.Monitoring.MonitoringConfig.Code)
                {
                    LoadLetterInGrid();
                }
                ViewModel.Monitoring.UpdateUI();
            }
        }


        private void LoadLetterInGrid()
        {
            List<string> letterS = GetLetterForCheck();
            // A new ObservableCollection is assigned each time, rather than the existing one being
            // edited in place.
            ViewModel.LetterToCheck = new ObservableCollection<string>(letterS);
        }

        private List<string> GetLetterForCheck()
        {
            if (!letterToView.Any())
            {
                // The code letter and the last pressed letter are removed from Constants.Alphabet,
                // so the random picks below are decoys.
                string lettere = Constants.Alphabet.Replace(ViewModel.Monitoring.Code, "");

                if (!string.IsNullOrEmpty(letterPressed))
                    lettere = lettere.Replace(letterPressed, "");

                char[] lettereToChar = lettere.ToCharArray();


                // Random indexes are drawn until five distinct decoy letters have been collected.
                // Repeated draws of the same letter are skipped.
                Random rnd = new Random();
                List<string> letterToView = new List<string>();
                do
                {
                    int indiceRand = rnd.Next(0, lettereToChar.Length);
                    if (!(letterToView.Contains(lettereToChar[indiceRand].ToString())))
                        letterToView.Add(lettereToChar[indiceRand].ToString());
                } while (letterToView.Count < 5);

                // One of positions 0 to 4 is overwritten with the code, so the code appears at a
                // random place in the grid.
                int indiceToReplace = rnd.Next(0, 5);
                letterToView[indiceToReplace] = ViewModel.Monitoring.Code;

                // A wrongly pressed letter goes back into one of the other slots. For example,
                // with the code at index 2, it lands in 0, 1, 3 or 4.
                if (!string.IsNullOrEmpty(letterPressed) && letterPressed != ViewModel.Monitoring.Code)
                {
                    int[] indexes = Enumerable.Range(0, 5).Where(x => x != indiceToReplace).ToArray();
                    int indexTo = indexes[rnd.Next(indexes.Length)];
                    letterToView[indexTo] = letterPressed;
                }

                // The result is stored in the field so that later calls return this grid
                // unchanged.
                this.letterToView = letterToView;
                return this.letterToView;
            }
            else
            {
                return this.letterToView;
            }
        }

        /// <summary>
        /// Mostra Loader
        /// </summary>
        void ShowLoader()
        {
            LoaderView.IsVisible = true;
        }

        /// <summary>
        /// Nasconde Loader
        /// </summary>
        void HideLoader()
        {
            LoaderView.IsVisible = false;
        }

        #region EVENTS FOR BUTTONS VIEW
        /// <summary>
        /// Invio Allarme
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAlarmTrip_Clicked(object sender, EventArgs e)
        {
            // The loader stays visible until UpdateTrip's background task hides it, whether the
            // alarm succeeds or fails.
            ShowLoader();
            UpdateMonitoring updateConfig = new UpdateMonitoring
            {
                Code = null,
                IDMonitoring = ViewModel.Monitoring.ID,
                Tipology = UpdateMonitoring.UpdateType.ALARM
            };
            UpdateTrip(updateConfig);
        }

        /// <summary>
        /// Aggiornamento monitoraggio secondo tipologia
        /// </summary>
        /// <param name="configUpdate"></param>
        private void UpdateTrip(UpdateMonitoring configUpdate)
        {
            // On platforms other than iOS, the location is refreshed and the code waits 100 ms
            // before sending. The request then uses the last valid coordinates stored in Settings.
            Task.Run(async () =>
            {
                if (Device.RuntimePlatform != Device.iOS)
                {
                    await GPSUtility.SetCurrentLocation();
                    await Task.Delay(100);
                }

                // A null result is treated as a failure. Only ALARM reports it to the user;
                // position, answer and close failures show nothing here.
                MonitoringApp endMonitoring = await ViewModel.UpdateMonitoring(configUpdate, Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "");
                if (endMonitoring != null)
                {
                    //DISEGNO VIAGGIO AGGIORNATO
                    ViewModel.Monitoring.Status = endMonitoring.Status;
                    // These copies and UpdateUI run on the background task. Only the loader,
                    // message box and snackbar are marshaled to the main thread.
                    ViewModel.Monitoring.FollowerActive = endMonitoring.FollowerActive;
                    ViewModel.Monitoring.FollowerWarned = endMonitoring.FollowerWarned;
                    ViewModel.Monitoring.Complete = endMonitoring.Complete;
                    ViewModel.Monitoring.LastUpdate = endMonitoring.LastUpdate;
                    ViewModel.Monitoring.MonitoringConfig = endMonitoring.MonitoringConfig;
                    ViewModel.Monitoring.UpdateUI();

                    // For a successful ALARM, the snackbar is shown with toClosePage true, so the
                    // page closes three seconds later.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        HideLoader();
                        if (configUpdate.Tipology == UpdateMonitoring.UpdateType.ALARM)
                        {
                            MessageBoxContentView.IsVisible = true;
                            ShowSnackBarAlarmSent();
                        }
                    });
                }
                else
                {
                    if (configUpdate.Tipology == UpdateMonitoring.UpdateType.ALARM)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HideLoader();
                            ShowSnackBarError(Language.GetStringByKey("MONITORING_TRIP_MONITORING_ERROR_ALARM_NOTSENT"));
                        });
                    }
                }
            });

            // For a close, the message box and snackbar are shown at once, without
            // waiting for the server result from the task above. Those snackbars then close the
            // page.
            if (configUpdate.Tipology == UpdateMonitoring.UpdateType.CLOSE)
            {
                // HideLoader runs here for a close, and it may run again if the background task
                // later succeeds.
                Device.BeginInvokeOnMainThread(() =>
                {
                    HideLoader();
                    MessageBoxContentView.IsVisible = true;
                    ShowSnackBarClose();
                });
            }
        }

        /// <summary>
        /// Mostra SnackBar di invio allarme
        /// </summary>
        private void ShowSnackBarAlarmSent()
        {
            ShowSnackBarGeneric(Language.GetStringByKey("MONITORING_TRIP_MONITORING_MSG_ALARM_SENT"), true);
        }

        /// <summary>
        /// Mostra notifica di chiusura monitoraggio
        /// </summary>
        private void ShowSnackBarClose()
        {
            ShowSnackBarGeneric(Language.GetStringByKey("MONITORING_TRIP_MONITORING_MSG_CLOSED"), true);
        }

        /// <summary>
        /// Mostra Snackbar di errore
        /// </summary>
        private void ShowSnackBarError(string error)
        {
            ShowSnackBarGeneric(error, false);
        }

        /// <summary>
        /// Mostra Snackbar
        /// </summary>
        /// <param name="message"></param>
        /// <param name="toClosePage"></param>
        public void ShowSnackBarGeneric(string message, bool toClosePage)
        {
            // Shows the message, then a one-shot three-second timer hides it. Returning false
            // stops Device.StartTimer from repeating. When toClosePage is true, ClosePage runs
            // after the snackbar hides.
            SnackBarViewContet.IsVisible = true;
            SnackBarView.Open(message);
            Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 3), () =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SnackBarView.Close();
                    SnackBarViewContet.IsVisible = false;
                    if (toClosePage)
                        ClosePage();
                });
                return false;
            });
        }

        /// <summary>
        /// Handles a check-in. The letter comes from the tapped Frame's BindingContext, and a null
        /// sender sends no code. Cyclic monitoring sends ANSWER and restarts the countdown;
        /// otherwise the monitoring is closed.
        /// </summary>
        private void ConfirmedLiveAndLetter(object sender, EventArgs e)
        {
            answertimer?.Stop();

            string code = null;

            if (sender is Frame frame)
            {
                if (frame.BindingContext is string lettera)
                {
                    // Recorded so the next grid built by GetLetterForCheck can take this letter
                    // into account.
                    letterPressed = code = lettera;
                }
            }

            if (ViewModel.Monitoring.MonitoringConfig.Cyclic)
            {
                UpdateMonitoring updateConfig = new UpdateMonitoring
                {
                    Code = code,
                    IDMonitoring = ViewModel.Monitoring.ID,
                    Tipology = UpdateMonitoring.UpdateType.ANSWER
                };

                UpdateTrip(updateConfig);
                ViewModel.Monitoring.ActiveFirstViewTrip = true;
                ViewModel.Monitoring.ActiveSecondViewTrip = false;
                ViewModel.Monitoring.TimePressLetterExpired = false;
                ViewModel.Monitoring.UpdateUI();
                // timerCheckLetter was stopped when RequestTime was reached, so it is restarted
                // here for the next cycle.
                timerCheckLetter.Start(true, true);
            }
            else
            {
                answertimer?.Stop();
                timerCheckLetter?.Stop();

                UpdateMonitoring updateConfig = new UpdateMonitoring
                {
                    Code = code,
                    IDMonitoring = ViewModel.Monitoring.ID,
                    Tipology = UpdateMonitoring.UpdateType.CLOSE
                };
                // A CLOSE update makes UpdateTrip show the close snackbar, which then closes the
                // page.
                UpdateTrip(updateConfig);
            }
        }

        /// <summary>
        /// Conferma Viaggio in corso
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmedLive(object sender, EventArgs e)
        {
            // A null sender means the check-in is sent without a letter.
            ConfirmedLiveAndLetter(null, e);
        }

        /// <summary>
        /// Conferma Code
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirmLetterEnd_Clicked(object sender, EventArgs e)
        {
            // Stops both countdowns before closing, so no check view can open while the close
            // request is being sent.
            ShowLoader();
            answertimer?.Stop();
            timerCheckLetter?.Stop();
            string code = null;
            if (sender != null)
            {
                if (sender is Frame frame)
                {
                    if (frame.BindingContext is string lettera)
                    {
                        code = lettera.ToString();
                        // The letter popup is hidden only when a letter was actually tapped. A
                        // call with a null sender leaves it as it is.
                        CloseTripContentView.IsVisible = false;
                    }
                }
            }

            UpdateMonitoring updateConfig = new UpdateMonitoring
            {
                Code = code,
                IDMonitoring = ViewModel.Monitoring.ID,
                Tipology = UpdateMonitoring.UpdateType.CLOSE
            };

            UpdateTrip(updateConfig);
        }

        /// <summary>
        /// Concludi monitoraggio
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnEndTrip_Clicked(object sender, EventArgs e)
        {
            // When codes are required, ending the trip first asks for the letter through the
            // popup. Otherwise the close is sent straight away with no code.
            if (ViewModel.Monitoring.MonitoringConfig.Code)
            {
                LoadLetterInGrid();
                CloseTripContentView.IsVisible = true;
            }
            else
            {
                BtnConfirmLetterEnd_Clicked(null, null);
            }
        }
        #endregion

        private void PlaySoundAlert()
        {
            // The warning sound plays only while the app is in the foreground. A timeout in the
            // background changes the view but stays silent.
            if (App.IsFourground)
            {
                player.Play();
            }
        }

        private void ClosePage()
        {
            // Undoes what Inizialize set up: the foreground service, the TripStarted flag and
            // every timer, then goes back to NewMapPage.
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IForegroundService>().StopService1SAFENET();
            }
            App.TripStarted = false;
            timerCheckLetter?.Stop();
            timerUpdateTrip?.Stop();
            timerUpdateFollowInfo?.Stop();
            answertimer?.Stop();
            PopToPage(typeof(NewMapPage));
        }

        /// <summary>
        /// Copia funzione da base page ma modificata xhè m.Navigation sia navigationstack che modal
        /// </summary>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        protected async void PopToPage(Type destinationType)
        {
            #region Modal
            // The modal stack is copied into a list first, then popped once per entry without
            // animation, which empties it.
            var modalPageList = Application.Current.MainPage.Navigation.ModalStack.ToList();
            if (modalPageList.Any())
            {
                foreach (var page in modalPageList)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            #endregion

            // One PopAsync is done for each listed page not of destinationType, and each pop
            // removes the top page. For a stack of NewMapPage, A and this page, two pops leave
            // NewMapPage.
            var pageList = Application.Current.MainPage.Navigation.NavigationStack.ToList();
            if (pageList.Any())
            {
                foreach (var page in pageList)
                {
                    if (page.GetType() != destinationType)
                        await Application.Current.MainPage.Navigation.PopAsync(false);
                }
            }
        }

        private void CloseEndPopup_OnButtonClicked(object sender, EventArgs e)
        {
            // Only hides the letter popup. Timers keep running in whatever state
            // BtnEndTrip_Clicked left them.
            CloseTripContentView.IsVisible = false;
        }
    }
}
