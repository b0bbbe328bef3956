/*
 * Runs the screen for a monitored trip, or the list of followed trips when no own trip is loaded.
 * InizializeView must run first: it loads the warning sound, creates MainLayout1SafeNET and picks
 * which builder fills it. For an own trip, a one-second check timer counts up to
 * ViewModel.Monitoring.RequestTime. A second one-second timer then gives TimeToAnswer seconds to
 * confirm with a button or a letter from a random five-letter pad, and running out marks the trip
 * expired and plays the sound. Handlers only set flags on ViewModel.Monitoring, and bindings made
 * at build time show or hide the matching panels; ALARM and CLOSE updates end the page through
 * ClosePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Crowd.Alerting.ViewModels;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.Interface;
using System.Collections.ObjectModel;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Models.Monitoring;
using Plugin.SimpleAudioPlayer;
using System.Reflection;
using Plugin.Connectivity;
using Plugin.Battery;
using Plugin.ExternalMaps;

namespace Crowd.Alerting.Pages.Monitoring
{
    /// <summary>
    /// IDisposable is declared but Dispose holds no cleanup. The timers, the Android service and
    /// the app sleep and resume handlers are released in ClosePage, so that method is the one to
    /// extend when new resources are added.
    /// </summary>
    public class MonitoringPage : BasePage<MonitoringViewModel>, IDisposable
    {
        /// <summary>
        /// Main Stack applicazione
        /// </summary>
        StackLayout MainLayout1SafeNET;

        /// <summary>
        /// Loaded in InizializeView with the embedded warning sound and replayed by PlaySoundAlert,
        /// so InizializeView must run before any alert can sound.
        /// </summary>
        ISimpleAudioPlayer player;

        /// <summary>
        /// Ticks once a second while the user waits for the next confirmation. UpdateTimerTrip
        /// compares its CountTick with ViewModel.Monitoring.RequestTime, and App_OnResumeHandler
        /// moves CountTick forward after sleep.
        /// </summary>
        SAFENETTimer timerCheckLetter;
        /// <summary>
        /// Fires every MonitoringConfig.GPSTime seconds to send a position update and check the
        /// battery. It stays null when GPSTime is 0, and that also leaves the follower-info
        /// back-off in BackgroundUpdateFollowInfo without an upper bound to compare with.
        /// </summary>
        SAFENETTimer timerUpdateTrip;
        /// <summary>
        /// One-second countdown for the answer window, which LoadTimerAnswer compares with
        /// TimeToAnswer. It is created the first time a window opens and stopped and restarted on
        /// later windows.
        /// </summary>
        SAFENETTimer answertimer;
        /// <summary>
        /// Polls the server for follower counts. It starts at five seconds, and after each poll it
        /// is replaced with an interval five seconds longer until that would reach the
        /// timerUpdateTrip interval.
        /// </summary>
        SAFENETTimer timerUpdateFollowInfo;

        // Letterpad Layout
        Grid grid1safeNetLetters;

        /// <summary>
        /// Length of the answer window in seconds, read once per page instance from settings. It
        /// bounds LoadTimerAnswer and the resume catch-up arithmetic.
        /// </summary>
        int TimeToAnswer = Settings.GetParameterValueInt("SAFENET_TRIP_ANSWER_TIME_TIMER");
        /// <summary>
        /// Charge level at or below which the next low-battery warning may show. The starting value
        /// 100 marks that no warning has been shown yet. After a warning it is set five points
        /// under the current charge.
        /// </summary>
        private int lastAlertBattery = 100;

        /// <summary>
        /// Push payload inspected by CheckPushObj; only the MONITORING_ALERT type changes the view.
        /// </summary>
        PushObject ObjPush;
        /// <summary>
        /// Five-second refresh of the followed-trips list, created only by the following view.
        /// </summary>
        SAFENETTimer timerUpdateFollow;

        /// <summary>
        /// Set on resume to push UpdateTimerTrip into the answer window even though CountTick does
        /// not equal RequestTime. UpdateTimerTrip clears it once the window has opened.
        /// </summary>
        bool jumpTimeWaitAnswer;
        /// <summary>
        /// Text of the last letter button pressed. GetLetterForCheck takes it out of the random
        /// pool and, when it differs from the code, puts it back in one slot so the pad offers it
        /// again.
        /// </summary>
        private string letterPressed = "";
        Label lblLetterNotPressed;
        /// <summary>
        /// Moment the app went to sleep. App_OnSleepHandler records it and App_OnResumeHandler uses
        /// it to work out how many seconds the timers missed.
        /// </summary>
        private DateTime timeSleepAPP;

        void CheckPushObj()
        {
            // Settings.LastPush is cleared whatever the push type, once any push object is
            // present.
            if (ObjPush != null)
            {
                if (ObjPush.Type() == PushObject.PushType.MONITORING_ALERT)
                {
                    // An alert push skips the countdown and puts the trip straight into the
                    // expired state.
                    GoToAlarmState();
                }
                Settings.LastPush = null;
            }
        }

        #region INIT VIEW

        void InizializeView()
        {
            App.CurrentPage = Constants.PageType.MONITORING;

            // The resource name must match the embedded mp3 exactly. GetManifestResourceStream
            // returns null for a name it does not know.
            var streamSound = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("Crowd.Alerting.Sounds.beep_warning.mp3");
            player = CrossSimpleAudioPlayer.Current;
            // we need to tell it the stream to load which will load the initial sound into the player. 
            player.Load(streamSound);

            // Sleep and resume hooks are added only on iOS and only for an own trip.
            // App_OnResumeHandler then recomputes both countdowns from the time spent asleep.
            // Android starts a foreground service in InizializeMonitoringView and gets no such
            // hooks.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (ViewModel.Monitoring != null)
                {
                    //INIZIO - GESTIONE APPLICAZIONE IN BACKGROUND CON SERVIZIO ATTIVO PER IOS  
                    App.OnSleepHandler += App_OnSleepHandler;
                    App.OnResumeHandler += App_OnResumeHandler;
                    //FINE  - GESTIONE APPLICAZIONE IN BACKGROUND CON SERVIZIO ATTIVO PER IOS
                }
            }

            SafeNetContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            SafeNetContentView.HorizontalOptions = LayoutOptions.FillAndExpand;
            SafeNetContentView.IsVisible = true;
            SafeNetContentView.BackgroundColor = Constants.DarkGreen;

            // MainLayout1SafeNET must exist before either view builder runs, because both builders
            // add their content to it.
            ScrollView MainPanelGlobal1SafeNET = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5) };
            MainPanelGlobal1SafeNET.BackgroundColor = Constants.DarkGreen;
            MainLayout1SafeNET = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            MainPanelGlobal1SafeNET.Content = MainLayout1SafeNET;

            SafeNetContentView.Content = MainPanelGlobal1SafeNET;

            //Login effettuato - Vado in pagina MONITORING
            if (Settings.IsLoggedIn)
            {
                // When offline the page stays empty: no trip view, no timers and no push check.
                if (CrossConnectivity.Current.IsConnected == false)
                    return;

                // An own trip takes priority. The followed list is built only when there is no own
                // trip and at least one followed trip exists.
                if (ViewModel.Monitoring != null)
                {
                    InizializeMonitoringView();
                }
                else if (ViewModel.MonitoringFollowed != null && ViewModel.MonitoringFollowed.Any())
                {
                    InizializeFollowingMonitoring();
                }

                if (ViewModel.Monitoring != null)
                {
                    // A confirmation deadline that has already passed when the page opens puts the
                    // trip directly into the expired state, with no countdown shown.
                    if (ViewModel.Monitoring.DateNextConfirmation != null)
                    {
                        if (DateTime.Now >= ViewModel.Monitoring.DateNextConfirmation)
                        {
                            GoToAlarmState();
                        }
                    }
                }

                // This check runs after the view is built, because GoToAlarmState needs the letter
                // grid when the trip uses a code.
                CheckPushObj();
            }

        }

        #region VIEW

        void InizializeMonitoringView()
        {
            // Clearing first lets the builder run again without duplicating controls. On such a
            // repeat call the timers below are stopped and restarted rather than created again.
            MainLayout1SafeNET.Children.Clear();

            if ("Android" == Device.RuntimePlatform)
            {
                // The Android foreground service started here is stopped again in ClosePage, which
                // also resets App.TripStarted.
                DependencyService.Get<IForegroundService>().StartService1SAFENET();
            }
            App.TripStarted = true;

            #region FIRST VIEW

            #region TITLE

            //#################################################################
            // TITLE
            //#################################################################
            Label TitleView1SafeNET = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(5, 30, 5, 5),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = App.ScreenWidth / 2 - 10
            };

            TitleView1SafeNET.HorizontalTextAlignment =
                TextAlignment.Center;

            TitleView1SafeNET.VerticalTextAlignment =
                TextAlignment.Start;

            // The config name is used as a language key, so the title shows the translated text
            // for that key.
            TitleView1SafeNET.FormattedText = Language.GetStringByKey(ViewModel.Monitoring.MonitoringConfig.Name);

            MainLayout1SafeNET.Children.Add(TitleView1SafeNET);

            #endregion

            #region ViewTripMonitored

            Label view1Trip = new Label
            {
                Style = AppStyles.Label_Red_MEDIUM_Left_MyPosition,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITROING_TRIP_NOTMONITORED"),
            };

            // Every binding in this view uses ViewModel.Monitoring as an explicit source. The
            // controls follow that one object, so assigning a new object to ViewModel.Monitoring
            // would leave them bound to the old instance.
            view1Trip.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotIsMonitored", source: ViewModel.Monitoring));

            MainLayout1SafeNET.Children.Add(view1Trip);

            Label lblMonitored = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
            };

            lblMonitored.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMonitored", source: ViewModel.Monitoring));
            lblMonitored.SetBinding(Label.FormattedTextProperty, new Binding("LblMonitored", source: ViewModel.Monitoring));
            lblMonitored.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            MainLayout1SafeNET.Children.Add(lblMonitored);

            Label lblInvisible = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Center_Normal,
                Margin = new Thickness(5, 5, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FormattedText = Language.GetFormattedStringByKey("MONITORING_TRIP_INVISIBLEPOS")
            };
            MainLayout1SafeNET.Children.Add(lblInvisible);

            #region Followers TITLE

            // Holds three two-column rows: total followers, active followers and last position
            // update. The second grid row of each one holds a one-pixel divider that spans both
            // columns.
            StackLayout stkFollowerFullInfo = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            Grid grdTitle = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = new Thickness(5, 0, 5, 5),
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            grdTitle.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdTitle.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Two equal star columns split the width in half between the caption and the value.
            grdTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grdTitle.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            Label lblTitleKey = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Language.GetStringByKey("MONITORING_TRIP_USER_FULL")
            };

            lblTitleKey.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            grdTitle.Children.Add(lblTitleKey, 0, 0);

            var lbllUserCountFull = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            lbllUserCountFull.SetBinding(Label.TextProperty, new Binding("LblFollowerFullCount", source: ViewModel.Monitoring));
            lbllUserCountFull.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            grdTitle.Children.Add(lbllUserCountFull, 1, 0);

            // AGGIUNGO LINE
            BoxView boxLine = new BoxView { BackgroundColor = Constants.LightBlue, HeightRequest = 1 };
            grdTitle.Children.Add(boxLine, 0, 1);
            // Visibility of the title row follows ViewFollower. The last-position row further down
            // has no such binding and is always shown.
            grdTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewFollower", source: ViewModel.Monitoring));
            Grid.SetColumnSpan(boxLine, 2);

            stkFollowerFullInfo.Children.Add(grdTitle);

            #endregion

            #region Followers ACTIVE

            Grid grdFollower = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = new Thickness(5, 0, 5, 5),
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            grdFollower.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdFollower.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdFollower.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            grdFollower.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            Label lblUserKey = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Language.GetStringByKey("MONITORING_TRIP_USER_ACTIVEMONITOR")
            };

            lblUserKey.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            grdFollower.Children.Add(lblUserKey, 0, 0);

            var lblUserCountFull = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            lblUserCountFull.SetBinding(Label.TextProperty, new Binding("LblFollowerFullActiveCount", source: ViewModel.Monitoring));
            lblUserCountFull.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            grdFollower.Children.Add(lblUserCountFull, 1, 0);

            BoxView boxLine1 = new BoxView { BackgroundColor = Constants.LightBlue, HeightRequest = 1 };
            grdFollower.Children.Add(boxLine1, 0, 1);
            grdFollower.SetBinding(VisualElement.IsVisibleProperty, new Binding("ViewFollower", source: ViewModel.Monitoring));
            // Only the active-follower row takes its background from the model, through
            // ActiveFollowerBackColor.
            grdFollower.SetBinding(BackgroundColorProperty, new Binding("ActiveFollowerBackColor", source: ViewModel.Monitoring));
            Grid.SetColumnSpan(boxLine1, 2);
            stkFollowerFullInfo.Children.Add(grdFollower);

            #endregion

            #region Followers LAST POSITION

            Grid panelLastUpdate = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = new Thickness(5, 0, 5, 5),
                BackgroundColor = Constants.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            panelLastUpdate.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            panelLastUpdate.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            panelLastUpdate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            panelLastUpdate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var lblUserLastKey = new Label
            {
                Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Language.GetStringByKey("MONITORING_USER_LASTPOS")
            };

            lblUserLastKey.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            panelLastUpdate.Children.Add(lblUserLastKey, 0, 0);

            var lblLastUpdate = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            lblLastUpdate.SetBinding(Label.TextProperty, new Binding("LblLastUpdate", source: ViewModel.Monitoring));
            lblLastUpdate.SetBinding(Label.TextColorProperty, new Binding("FirstViewColorText", source: ViewModel.Monitoring));

            panelLastUpdate.Children.Add(lblLastUpdate, 1, 0);

            BoxView box = new BoxView { BackgroundColor = Constants.LightBlue, HeightRequest = 1 };
            panelLastUpdate.Children.Add(box, 0, 1);
            Grid.SetColumnSpan(box, 2);

            stkFollowerFullInfo.Children.Add(panelLastUpdate);

            #endregion

            MainLayout1SafeNET.Children.Add(stkFollowerFullInfo);

            #endregion
            StackLayout LetterLayout1SafeNET = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 };
            // Kept in a field so LoadLetterInGrid and UnloadLetterInGrid can find the letter grid
            // among its children later.
            letterLayout1SafeNet = LetterLayout1SafeNET;
            this.MainLayout1SafeNET.Children.Add(this.letterLayout1SafeNet);
            //LETTERPAD
            //##############################
            if (ViewModel.Monitoring.MonitoringConfig.Code)
            {
                //LETTERPAD CODICE
                //##############################
                lblLetterNotPressed = new Label()
                {
                    Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                    Margin = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    FormattedText = Language.GetFormattedStringByKey("MONITORING_CONFIRM_LETTER_DESCRITPION")
                };

                // Only the hint label is bound to ActiveSecondViewTrip. The grid itself has no
                // visibility binding, so it stays visible and shows blank buttons outside the
                // answer window.
                lblLetterNotPressed.SetBinding(Label.IsVisibleProperty, new Binding("ActiveSecondViewTrip", source: ViewModel.Monitoring));

                this.letterLayout1SafeNet.Children.Add(this.lblLetterNotPressed);

                // ClassId GRID_LETTER is how LoadLetterInGrid and UnloadLetterInGrid locate this
                // grid, so both depend on this exact value.
                this.grid1safeNetLetters = new Grid()
                {
                    Padding = 0,
                    Margin = new Thickness(5, 0, 5, 0),
                    BackgroundColor = Constants.Transparent,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    ClassId = "GRID_LETTER"
                };

                this.grid1safeNetLetters.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Five equal columns, one for each letter button. GetLetterForCheck returns
                // exactly five letters to fill them.
                this.grid1safeNetLetters.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                this.grid1safeNetLetters.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                this.grid1safeNetLetters.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                this.grid1safeNetLetters.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                this.grid1safeNetLetters.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });

                // Blank placeholder buttons with no Clicked handler keep the row at its size until
                // real letters are loaded.
                for (int i = 0; i < 5; i++)
                {
                    var letterCustomView = new Button
                    {
                        Style = AppStyles.Button_BIG_Letter_Transparent_LightGray2_Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    this.grid1safeNetLetters.Children.Add(letterCustomView, i, 0);
                }

                this.letterLayout1SafeNet.Children.Add(this.grid1safeNetLetters);
            }
            else
            {
                // Without a code, confirmation is a single button. It is bound to
                // ActiveSecondViewTrip, so it appears only while the answer window is open.
                Button sendConfirmLiveButton = new Button
                {
                    Style = AppStyles.Button_BIG_Transparent_White_White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = Language.GetStringByKey("BTN_CONFIRMLIVE_MONITORING"),
                    Margin = new Thickness(5, 10, 5, 5),
                    BorderColor = Constants.LightBlue,
                    BorderWidth = 1,
                };

                // ConfirmedLive forwards the click with a null sender, so the update it sends
                // carries no letter.
                sendConfirmLiveButton.Clicked += ConfirmedLive;

                sendConfirmLiveButton.SetBinding(Button.IsVisibleProperty, new Binding("ActiveSecondViewTrip", source: ViewModel.Monitoring));
                this.letterLayout1SafeNet.Children.Add(sendConfirmLiveButton);
            }

            //##############################
            //3 STATE - TRIP ENDED - NOT CONFIRMED
            //##############################
            StackLayout TripLayout3 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = 5,
                Padding = 5,
                BackgroundColor = Constants.LightSugarBlue
            };

            Label btnCounterLetterPress = new Label
            {
                Style = AppStyles.Label_White_EXTRABIG_Center_Bold,
                Margin = new Thickness(2, 2, 2, 2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Seeds the answer countdown text with the full window before the answer timer first
            // ticks.
            ViewModel.Monitoring.TimerPressLetterUpdating = TimeToAnswer.ToString();

            btnCounterLetterPress.SetBinding(Label.TextProperty, new Binding("TimerPressLetterUpdating", source: ViewModel.Monitoring));
            // The countdown and its caption are bound to TimePressLetterNotExpired. The
            // not-confirmed message below is bound to TimePressLetterExpired and takes their place
            // once the window expires.
            btnCounterLetterPress.SetBinding(Label.IsVisibleProperty, new Binding("TimePressLetterNotExpired", source: ViewModel.Monitoring));

            TripLayout3.Children.Add(btnCounterLetterPress);

            Label lblConfirmationWait = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                Margin = new Thickness(20, 2, 20, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            lblConfirmationWait.SetBinding(Label.IsVisibleProperty, new Binding("TimePressLetterNotExpired", source: ViewModel.Monitoring));
            // The caption wording depends on whether the trip expects a letter or a button press.
            if (ViewModel.Monitoring.MonitoringConfig.Code)
            {
                lblConfirmationWait.FormattedText = " " + Language.GetStringByKey("MONITORING_TRIP_SECONDSPRESSLETTER");
            }
            else
            {
                lblConfirmationWait.FormattedText = " " + Language.GetStringByKey("MONITORING_TRIP_SECONDS_TO_CONFIRM");
            }
            TripLayout3.Children.Add(lblConfirmationWait);

            Label alertOngoing = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(10, 2, 10, 2),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            if (ViewModel.Monitoring.MonitoringConfig.Code)
            {
                alertOngoing.Text = Language.GetStringByKey("MONITORING_TRIP_LETTER_NOTCONFIRMED");
            }
            else
            {
                alertOngoing.Text = Language.GetStringByKey("MONITORING_TRIP_BTN_NOTCONFIRMED");
            }

            alertOngoing.SetBinding(Label.IsVisibleProperty, new Binding("TimePressLetterExpired", source: ViewModel.Monitoring));

            TripLayout3.Children.Add(alertOngoing);

            // The whole answer panel is tied to ActiveSecondViewTrip, and its background comes
            // from SLLetterExpired. Label.IsVisibleProperty is the inherited VisualElement
            // property, so it applies to this StackLayout too.
            TripLayout3.SetBinding(Label.IsVisibleProperty, new Binding("ActiveSecondViewTrip", source: ViewModel.Monitoring));
            TripLayout3.SetBinding(BackgroundColorProperty, new Binding("SLLetterExpired", source: ViewModel.Monitoring));

            this.letterLayout1SafeNet.Children.Add(TripLayout3);

            //##############################
            //2 STATE - TRIP ONGOING
            //##############################
            StackLayout TripLayout1 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = 5,
                Padding = 5,
                BackgroundColor = Constants.LightSugarBlue
            };

            Label btnCounterLetterUpdate = new Label
            {
                Style = AppStyles.Label_White_EXTRABIG_Center_Bold,
                Margin = new Thickness(2, 2, 2, 2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            // Seeds the next-confirmation countdown with the full RequestTime. UpdateTimerTrip
            // lowers it each second.
            ViewModel.Monitoring.TimerTripUpdating = ViewModel.Monitoring.RequestTime.ToString();
            btnCounterLetterUpdate.SetBinding(Label.TextProperty, new Binding("TimerTripUpdating", source: ViewModel.Monitoring));

            TripLayout1.Children.Add(btnCounterLetterUpdate);

            Label lblNextConfirmation = new Label
            {
                Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                FormattedText = Language.GetStringByKey("MONITORING_TRIP_NEXTCONFIRM"),
            };
            btnCounterLetterUpdate.Margin = new Thickness(20, 2, 20, 2);
            TripLayout1.Children.Add(lblNextConfirmation);

            // This panel holds the countdown to the next confirmation and shows while
            // ActiveFirstViewTrip is set.
            TripLayout1.SetBinding(Label.IsVisibleProperty, new Binding("ActiveFirstViewTrip", source: ViewModel.Monitoring));
            this.letterLayout1SafeNet.Children.Add(TripLayout1);

            //#################################
            //BUTTON CONFIRMED LETTER
            //##############################
            Button btnEndTripMonitoring = new Button
            {
                Style = AppStyles.Button_BIG_Transparent_White_White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("BTN_END_MONITORING"),
                Margin = new Thickness(5, 10, 5, 5),
                BorderColor = Constants.LightBlue,
                BorderWidth = 1,
            };
            // Ending the trip asks for a letter when the trip uses a code; see BtnEndTrip_Clicked.
            btnEndTripMonitoring.Clicked += BtnEndTrip_Clicked;
            MainLayout1SafeNET.Children.Add(btnEndTripMonitoring);

            //#################################################################
            //BUTTON INVIA SEGNALAZIONE
            //#################################################################
            Button btnSegnalazione = new Button
            {
                Style = AppStyles.Button_BIG_LightBlue_White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Language.GetStringByKey("MONITORING_TRIP_SENDALARM"),
                Margin = new Thickness(5, 5, 5, 5),
            };
            // Sends an ALARM update, then shows the alarm popup. The page closes on OK or after
            // five seconds.
            btnSegnalazione.Clicked += BtnAlarmTrip_Clicked;
            MainLayout1SafeNET.Children.Add(btnSegnalazione);

            #endregion

            //##############################
            // TIMER
            //##############################


            if (timerCheckLetter == null)
            {
                // The first build creates the one-second check timer that drives UpdateTimerTrip.
                // On a repeat build the else branch stops and restarts the existing timer instead.
                Action action = UpdateTimerTrip;
                timerCheckLetter = new SAFENETTimer(TimeSpan.FromSeconds(1), action, "CHECK LETTER");
                timerCheckLetter.Start(true, true);
            }
            else
            {
                timerCheckLetter.Stop();
                timerCheckLetter.Start(true, true);
            }

            if (timerUpdateFollowInfo == null)
            {

                // The poll is handed to the thread pool, so the timer callback itself does not
                // wait for the server.
                Action actionfollow = () =>
                 {

                     Task.Run(() =>
                     {
                         this.BackgroundUpdateFollowInfo();
                     });

                 };
                timerUpdateFollowInfo = new SAFENETTimer(TimeSpan.FromSeconds(5), actionfollow, "UPDATE FOLLOWER");
                timerUpdateFollowInfo.Start(false, true);
            }
            else
            {
                timerUpdateFollowInfo.Stop();
                timerUpdateFollowInfo.Start(false, true);
            }
            if (this.timerUpdateTrip == null)
            {
                Action action = () =>
                {
                    Device.BeginInvokeOnMainThread(this.BackgroundTripActions);
                };
                // With GPSTime 0 no position timer exists. No periodic position updates or battery
                // checks are then made.
                if (ViewModel.Monitoring.MonitoringConfig.GPSTime != 0)
                {
                    this.timerUpdateTrip = new SAFENETTimer(TimeSpan.FromSeconds(ViewModel.Monitoring.MonitoringConfig.GPSTime), action, "UPDATE TRIP");
                    this.timerUpdateTrip.Start(true, true);
                }
            }
            else
            {
                this.timerUpdateTrip.Stop();
                this.timerUpdateTrip.Start(true, true);
            }

            // Every build starts in the waiting state: first panel shown, answer window closed,
            // nothing expired.
            ViewModel.Monitoring.ActiveFirstViewTrip = true;
            ViewModel.Monitoring.ActiveSecondViewTrip = false;
            ViewModel.Monitoring.TimePressLetterExpired = false;
            ViewModel.Monitoring.UpdateUI();
        }

        void InizializeFollowingMonitoring()
        {

            ScrollView panelMain = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            StackLayout stackInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            panelMain.Content = stackInfo;

            //#################################################################
            // TITLE
            //#################################################################
            Label FollowerListTitle = new Label
            {
                Style = AppStyles.Label_White_BIG_Center_Bold,
                Margin = new Thickness(5, 10, 5, 10),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = App.ScreenWidth / 2 - 10
            };

            FollowerListTitle.HorizontalTextAlignment = TextAlignment.Center;
            FollowerListTitle.VerticalTextAlignment = TextAlignment.Start;

            FollowerListTitle.FormattedText = Language.GetFormattedStringByKey("MONITORING_TRIP_FOLLOWER_TITLE");

            stackInfo.Children.Add(FollowerListTitle);

            // InizializeView calls this only with a non-empty list. When the list is empty, the
            // method returns before panelMain is added to MainLayout1SafeNET and before the
            // refresh timer starts.
            if (ViewModel.MonitoringFollowed == null || ViewModel.MonitoringFollowed.Count == 0)
            {
                Label FollowerListTitlet2 = new Label
                {
                    Style = AppStyles.Label_White_MEDIUM_Left_Normal,
                    Margin = new Thickness(5, 5, 5, 30),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start
                };

                FollowerListTitlet2.FormattedText = Language.GetFormattedStringByKey("MONITORING_TRIP_NOFOLLOWING");

                stackInfo.Children.Add(FollowerListTitlet2);
                return;
            }
            else
            {
                // Each row's template reads MonitoringAppView properties. The two buttons recover
                // their item from BindingContext inside the click handlers.
                RepeaterView folowerRepeater = new RepeaterView
                {
                    ItemTemplate = new DataTemplate(() =>
                    {

                        StackLayout stkFollowerList = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            Margin = 5,
                            Padding = new Thickness(0, 5, 0, 5)
                        };

                        // Row colour and height come from each item rather than from the template.
                        stkFollowerList.SetBinding(BackgroundColorProperty, "ColorItem");
                        stkFollowerList.SetBinding(HeightRequestProperty, "SizeItem");

                        #region - CONFIRM_TRIP_DESCRITPION -

                        Label lblFollowerListTitlet2 = new Label
                        {
                            Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(5, 5, 5, 5),
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            VerticalTextAlignment = TextAlignment.Start
                        };

                        lblFollowerListTitlet2.SetBinding(Label.FormattedTextProperty, "DescriptionTitle");

                        stkFollowerList.Children.Add(lblFollowerListTitlet2);

                        #endregion


                        #region - CONFIRM_TRIP_DESCRITPION -

                        Label lblLastUpdateTitlet = new Label
                        {
                            Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(5, 5, 5, 5),
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            VerticalTextAlignment = TextAlignment.Start
                        };

                        lblLastUpdateTitlet.SetBinding(Label.FormattedTextProperty, "DescriptionLastUpdate");
                        // The last-update and next-confirmation lines are both hidden when
                        // NotEnded is false.
                        lblLastUpdateTitlet.SetBinding(Label.IsVisibleProperty, "NotEnded");
                        stkFollowerList.Children.Add(lblLastUpdateTitlet);

                        #endregion

                        #region - CONFIRM_TRIP_DESCRITPION -

                        Label lblNextConfirmationTitlet = new Label
                        {
                            Style = AppStyles.Label_White_MEDIUMBIG_Center_Normal,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(5, 5, 5, 5),
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            VerticalTextAlignment = TextAlignment.Start
                        };

                        lblNextConfirmationTitlet.SetBinding(Label.FormattedTextProperty, "TextNextConfirm");
                        lblNextConfirmationTitlet.SetBinding(Label.IsVisibleProperty, "NotEnded");
                        stkFollowerList.Children.Add(lblNextConfirmationTitlet);

                        #endregion

                        #region ALARM PANEL

                        StackLayout stkAlarm = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Constants.Red,
                        };

                        Label lblAlarmMessageTitlet = new Label
                        {
                            Style = AppStyles.Label_White_BIG_Center_Bold,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Margin = new Thickness(5, 5, 5, 5),
                            VerticalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Start
                        };

                        lblAlarmMessageTitlet.SetBinding(Label.TextProperty, "AlertMessage");

                        // The red alarm band appears only for items with ViewAlert set.
                        // BackgroundFollowerUpdate also plays the warning sound for those items.
                        stkAlarm.SetBinding(IsVisibleProperty, "ViewAlert");

                        stkAlarm.Children.Add(lblAlarmMessageTitlet);

                        stkFollowerList.Children.Add(stkAlarm);

                        #endregion

                        #region - LOCATE FOLLOWER BUTTON -

                        Button btnViewPosition = new Button
                        {
                            Style = AppStyles.Button_MEDIUM_White_LightBlue,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            Text = Language.GetStringByKey("MONITORING_TRIP_MONITORING_POSITION"),
                            Margin = new Thickness(15, 5, 15, 5),
                        };
                        btnViewPosition.SetBinding(Button.IsVisibleProperty, "ViewPosition");
                        // A handler is attached to each row created. ViewPosition_Click reads the
                        // trip ID from the button's BindingContext.
                        btnViewPosition.Clicked += ViewPosition_Click;

                        stkFollowerList.Children.Add(btnViewPosition);

                        #endregion

                        #region - STOP FOLLOWER TRIP -

                        Button btnStopMonitoring = new Button
                        {
                            Style = AppStyles.Button_MEDIUM_White_LightBlue,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            Text = Language.GetStringByKey("MONITORING_TRIP_MONITORING_CLOSEMONITORING"),
                            Margin = new Thickness(15, 5, 15, 15),
                        };
                        // CloseFollowingTrip removes the row locally before it calls the server.
                        btnStopMonitoring.Clicked += CloseFollowingTrip;
                        btnStopMonitoring.SetBinding(Button.IsVisibleProperty, "CanCloseFollow");

                        stkFollowerList.Children.Add(btnStopMonitoring);

                        #endregion

                        return stkFollowerList;
                    })
                };

                // Bound to the MonitoringFollowed property by name. When the view model raises a
                // change for that property, assigning a new collection, as
                // BackgroundFollowerUpdate and CloseFollowingTrip do, reaches the repeater.
                folowerRepeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("MonitoringFollowed", source: ViewModel));

                stackInfo.Children.Add(folowerRepeater);
            }

            MainLayout1SafeNET.Children.Add(panelMain);
            MainLayout1SafeNET.VerticalOptions = LayoutOptions.StartAndExpand;

            // Refreshes every five seconds and runs the update on the main thread, where the bound
            // collection is replaced.
            if (timerUpdateFollow == null)
            {
                Action actionUpdate = () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.BackgroundFollowerUpdate();
                    });
                };
                timerUpdateFollow = new SAFENETTimer(TimeSpan.FromSeconds(5), actionUpdate, "");
                timerUpdateFollow.Start(true, true);
            }
            else
            {
                timerUpdateFollow.Stop();
                timerUpdateFollow.Start(true, true);
            }

        }

        #endregion

        /// <summary>
        /// Ends the trip view. It stops the foreground service on Android and all the timers,
        /// detaches the app sleep and resume events, and pops the modal page.
        /// </summary>
        void ClosePage()
        {
            // Stops each of the page's timer fields that exists and detaches the sleep and resume
            // hooks. Removing a handler that was never added, as on Android, changes nothing.
            if ("Android" == Device.RuntimePlatform)
            {
                DependencyService.Get<IForegroundService>().StopService1SAFENET();
            }
            App.TripStarted = false;
            timerCheckLetter?.Stop();
            timerUpdateTrip?.Stop();
            answertimer?.Stop();
            timerUpdateFollowInfo?.Stop();
            timerUpdateFollow?.Stop();
            App.OnSleepHandler -= App_OnSleepHandler;
            App.OnResumeHandler -= App_OnResumeHandler;

            // PopModalAsync is not awaited, so Dispose runs and the method returns before the pop
            // has finished.
            Application.Current.MainPage.Navigation.PopModalAsync();
            Dispose();
        }

        #endregion

        #region BACKGROUND ACTIONS

        void BackgroundTripActions()
        {

            // A position update carries no letter code. For this type UpdateTrip shows no popup
            // and reports no error when the request fails.
            UpdateMonitoring configUpdate = new UpdateMonitoring() { Code = null, IDMonitoring = ViewModel.Monitoring.ID, Tipology = UpdateMonitoring.UpdateType.UPDATEPOSITION };
            UpdateTrip(configUpdate);

            try
            {
                //Controllo stato batteria
                var alertParam = Settings.GetParameterValue("1SAFENET_BATTERY_LEVEL");
                int value;
                // A missing or non-numeric parameter falls back to a threshold of 20 percent.
                if (int.TryParse(alertParam, out value) == false)
                    value = 20;
                // Warns when the charge is at or below both the threshold and lastAlertBattery.
                // Example, threshold 20: at 18 percent the first warning shows 20 and sets
                // lastAlertBattery to 13; at 15 nothing happens; at 13 the next warning shows 13
                // and sets it to 8. The number in the message is lastAlertBattery, not the current
                // charge.
                if (CrossBattery.Current.RemainingChargePercent <= value && CrossBattery.Current.RemainingChargePercent <= lastAlertBattery)
                {
                    if (lastAlertBattery == 100)
                        lastAlertBattery = value;

                    ShowError(string.Format(Language.GetStringByKey("MONITORING_TRIPUPDATE_BATTERY"), lastAlertBattery));
                    lastAlertBattery = CrossBattery.Current.RemainingChargePercent - 5;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Runs on the thread pool from the follower-info timer. It refreshes server-side fields of
        /// the own trip, then adjusts the polling interval.
        /// </summary>
        async void BackgroundUpdateFollowInfo()
        {
            // Only six properties are copied from the server copy: status, active and warned
            // follower counts, completion, last update and config. Every other property of
            // ViewModel.Monitoring keeps its local value.
            MonitoringApp updated = await MonitoringViewModel.GetMonitoringById(ViewModel.Monitoring.ID);

            if (updated != null)
            {
                ViewModel.Monitoring.Status = updated.Status;
                ViewModel.Monitoring.FollowerActive = updated.FollowerActive;
                ViewModel.Monitoring.FollowerWarned = updated.FollowerWarned;
                ViewModel.Monitoring.Complete = updated.Complete;
                ViewModel.Monitoring.LastUpdate = updated.LastUpdate;
                ViewModel.Monitoring.MonitoringConfig = updated.MonitoringConfig;

                ViewModel.Monitoring.UpdateUI();
            }

            // Each poll lengthens the interval by five seconds while it stays below the position
            // interval. Example, GPSTime 30: intervals of 10, 15, 20 and 25 seconds follow the
            // first 5; then 25 + 5 = 30 is not below 30, so the timer stops. Without a position
            // timer this block is skipped.
            if (timerUpdateFollowInfo != null && timerUpdateTrip != null)
            {
                Action actionfollow = () =>
                {

                    Task.Run(() =>
                    {
                        this.BackgroundUpdateFollowInfo();
                    });

                };

                var timespan = timerUpdateFollowInfo.timespan.Add(TimeSpan.FromSeconds(5));
                if (timespan < timerUpdateTrip.timespan)
                {
                    // A new timer object replaces the field. Later stops, here and in ClosePage,
                    // act on the newest object.
                    timerUpdateFollowInfo = new SAFENETTimer(timespan, actionfollow, "");
                    timerUpdateFollowInfo.Start(false, true);
                }
                else
                {
                    timerUpdateFollowInfo.Stop();
                }
            }

        }
        async void BackgroundFollowerUpdate()
        {
            // A null or empty result leaves the current list in place, so the last known rows keep
            // showing.
            var monitoring = await MonitoringViewModel.GetFollowedMonitoring();

            if (monitoring != null && monitoring.Count > 0)
            {

                // The whole collection is replaced on each refresh instead of being updated item
                // by item.
                ViewModel.MonitoringFollowed = new ObservableCollection<MonitoringAppView>(monitoring.Select((x) => { return x.ConvertTOView(); }).ToList());
                foreach (var item in ViewModel.MonitoringFollowed)
                {
                    // The sound plays once for each alerting item, and again on every five-second
                    // refresh while the server still reports ViewAlert.
                    if (item.ViewAlert == true)
                    {
                        PlaySoundAlert();
                    }
                    item.UpdateUI();
                }
            }


        }

        #endregion

        #region TIME AND DATA UPDATE

        /// <summary>
        /// Called every second by timerCheckLetter. It either opens the answer window or updates
        /// the countdown shown until the next confirmation.
        /// </summary>
        void UpdateTimerTrip()
        {
            // The window opens when the check timer reaches exactly RequestTime ticks, or at once
            // when resume has set jumpTimeWaitAnswer. Because the comparison is exact, CountTick
            // has to step onto RequestTime.
            if (timerCheckLetter.CountTick == ViewModel.Monitoring.RequestTime || jumpTimeWaitAnswer)
            {

                timerCheckLetter.Stop();
                // With a code, LoadForSelectLetter opens the window and fills the letter pad.
                // Without one, the same state switch and answer-timer start are done inline here.
                if (ViewModel.Monitoring.MonitoringConfig.Code)
                {
                    LoadForSelectLetter();
                }
                else
                {
                    ViewModel.Monitoring.ActiveFirstViewTrip = false;
                    ViewModel.Monitoring.ActiveSecondViewTrip = true;
                    ViewModel.Monitoring.TimePressLetterExpired = false;

                    if (answertimer == null)
                    {
                        Action action = () =>
                        {
                            LoadTimerAnswer();
                        };
                        answertimer = new SAFENETTimer(TimeSpan.FromSeconds(1), action, "");
                        answertimer.Start(true, true);
                    }
                    else
                    {
                        answertimer.Stop();
                        answertimer.Start(true, true);
                    }
                    ViewModel.Monitoring.UpdateUI();
                }


                // Cleared only after the window has opened, so one resume jump opens exactly one
                // window.
                jumpTimeWaitAnswer = false;

            }
            else if (timerCheckLetter.CountTick != ViewModel.Monitoring.RequestTime - 5)
            {
                // Shows the seconds left before the next confirmation. Example, RequestTime 60:
                // tick 54 shows 6, tick 55 leaves the text unchanged because of the condition
                // above, and tick 56 shows 4.
                ViewModel.Monitoring.TimerTripUpdating = (ViewModel.Monitoring.RequestTime - timerCheckLetter.CountTick).ToString();
            }

        }

        /// <summary>
        /// Called every second by answertimer while the answer window is open.
        /// </summary>
        void LoadTimerAnswer()
        {

            // At TimeToAnswer ticks the window expires: the timer stops, the not-confirmed message
            // shows and the sound plays once. Example, TimeToAnswer 30: tick 29 shows 1 and tick
            // 30 expires.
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


        #endregion

        #region SET ACTIVE VIEW TO TRIP

        #region SELECTION LETTERPAD

        /// <summary>
        /// Opens the answer window for a code trip. It switches the panels, starts or restarts the
        /// answer countdown and draws a fresh random pad. UpdateUI runs again after the pad is
        /// built.
        /// </summary>
        public void LoadForSelectLetter()
        {
            ViewModel.Monitoring.ActiveFirstViewTrip = false;
            ViewModel.Monitoring.ActiveSecondViewTrip = true;
            ViewModel.Monitoring.TimePressLetterExpired = false;
            ViewModel.Monitoring.UpdateUI();
            if (answertimer == null)
            {
                Action action = () =>
                {
                    LoadTimerAnswer();
                };
                answertimer = new SAFENETTimer(TimeSpan.FromSeconds(1), action, "");
                answertimer.Start(true, true);
            }
            else
            {
                answertimer.Stop();
                answertimer.Start(true, true);
            }

            this.LoadLetterInGrid();
            ViewModel.Monitoring.UpdateUI();
        }

        /// <summary>
        /// Puts the trip into the expired state at once: both countdowns stop and the not-confirmed
        /// message shows. With a code the pad is filled, so the letters stay clickable in this
        /// state.
        /// </summary>
        public void GoToAlarmState()
        {
            // Does nothing on the following view, where there is no own trip.
            if (ViewModel.Monitoring != null)
            {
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

        //Letterpad Content
        //##############################
        private void LoadLetterInGrid()
        {
            // The grid is found by ClassId and exists only when MonitoringConfig.Code is true.
            // Each call in this class is made under that condition; otherwise innerGrid would be
            // null and Children would throw.
            var innerGrid = (Grid)this.letterLayout1SafeNet.Children.FirstOrDefault(x => x.ClassId == "GRID_LETTER");
            innerGrid.Children.Clear();

            var lts = this.GetLetterForCheck();

            var i = 0;
            foreach (var alert in lts)
            {
                // Letters are upper-cased for display. ConfirmedLiveAndLetter reads the button
                // Text, so the upper-case form is what gets sent and stored in letterPressed.
                var way4Letter = new Button
                {
                    Style = AppStyles.Button_BIG_Letter_Transparent_LightBlue_Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = (alert ?? "").ToUpper()
                };

                way4Letter.Clicked += ConfirmedLiveAndLetter;

                innerGrid.Children.Add(way4Letter, i, 0);
                i++;
            }
        }

        /// <summary>
        /// Builds five distinct letters with the trip code in one random slot.
        /// </summary>
        List<String> GetLetterForCheck()
        {
            // The code, and later the last pressed letter, are removed from Constants.Alphabet so
            // they cannot be drawn twice. ViewModel.Monitoring.Code must be non-null and
            // non-empty, because string.Replace rejects such a search value.
            var avaiableLetterString = Constants.Alphabet.Replace(ViewModel.Monitoring.Code, "");
            if (!String.IsNullOrEmpty(letterPressed))
            {
                avaiableLetterString = avaiableLetterString.Replace(letterPressed, "");
            }
            var avaiableLetter = avaiableLetterString.ToCharArray();
            Random random = new Random();
            var ltsList = new List<String>();

            // Draws until five distinct letters are collected. The pool must hold at least five
            // distinct characters, or the loop never ends.
            do
            {
                int index = random.Next(0, avaiableLetter.Length);
                if (!ltsList.Contains(avaiableLetter[index].ToString()))
                {
                    ltsList.Add(avaiableLetter[index].ToString());
                }

            } while (ltsList.Count < 5);

            var cplIndex = random.Next(0, 5);

            // One random slot is overwritten with the code, so the pad always offers it.
            ltsList[cplIndex] = ViewModel.Monitoring.Code;

            // After a wrong pick, the pressed letter goes back into a different slot. Example:
            // code K, pressed B, draw A D M R Z, code slot 2 and letter slot 4 give A D K R B.
            if (!string.IsNullOrEmpty(letterPressed) && letterPressed != ViewModel.Monitoring.Code)
            {
                var indexes = Enumerable.Range(0, 5).Where(x => x != cplIndex).ToArray();
                var letterIndex = indexes[random.Next(indexes.Length)];
                ltsList[letterIndex] = letterPressed;
            }

            return ltsList;
        }
        /// <summary>
        /// Puts back five blank buttons with no handler after an answer, so the pad cannot be
        /// pressed again until the next window.
        /// </summary>
        protected void UnloadLetterInGrid()
        {
            var innerGrid = (Grid)this.letterLayout1SafeNet.Children.Where(x => x.ClassId == "GRID_LETTER").FirstOrDefault();
            innerGrid.Children.Clear();

            for (int i = 0; i < 5; i++)
            {
                var letterCustomView = new Button
                {
                    Style = AppStyles.Button_BIG_Letter_Transparent_LightGray2_Bold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                innerGrid.Children.Add(letterCustomView, i, 0);
            }
        }
        #endregion

        #region METHODS

        private void BtnAlarmTrip_Clicked(object sender, EventArgs e)
        {
            // The loader is hidden when the popup appears in UpdateTrip, or on the main thread
            // when the request succeeds.
            ShowLoader();

            UpdateMonitoring configUpdate = new UpdateMonitoring() { Code = null, IDMonitoring = ViewModel.Monitoring.ID, Tipology = UpdateMonitoring.UpdateType.ALARM };
            UpdateTrip(configUpdate);

        }

        /// <summary>
        /// Sends one update without blocking the caller. For ALARM and CLOSE, the popup and its
        /// five-second auto close are scheduled right away, alongside the request rather than after
        /// its reply.
        /// </summary>
        private void UpdateTrip(UpdateMonitoring configUpdate)
        {
            Action action = null;
            Action actionError = null;

            Task.Run(async () =>
            {
                // On platforms other than iOS a fresh location is fetched first. The request then
                // sends Settings.LastValidLatitude and LastValidLongitude as strings.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    await GPSUtility.SetCurrentLocation();
                    await Task.Delay(100);
                }

                MonitoringApp monitoringUpdated = await ViewModel.UpdateMonitoring(configUpdate, Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "");

                // On success the same six properties as in BackgroundUpdateFollowInfo are copied.
                // A failed reply is reported only for ALARM; position, answer and close failures
                // pass silently.
                if (monitoringUpdated != null)
                {

                    ViewModel.Monitoring.Status = monitoringUpdated.Status;
                    ViewModel.Monitoring.FollowerActive = monitoringUpdated.FollowerActive;
                    ViewModel.Monitoring.FollowerWarned = monitoringUpdated.FollowerWarned;
                    ViewModel.Monitoring.Complete = monitoringUpdated.Complete;
                    ViewModel.Monitoring.LastUpdate = monitoringUpdated.LastUpdate;
                    ViewModel.Monitoring.MonitoringConfig = monitoringUpdated.MonitoringConfig;

                    ViewModel.Monitoring.UpdateUI();

                    Device.BeginInvokeOnMainThread(action ?? (action = () =>
                    {
                        HideLoader();

                    }));
                }
                else
                {
                    if (configUpdate.Tipology == UpdateMonitoring.UpdateType.ALARM)
                    {
                        Device.BeginInvokeOnMainThread(actionError ?? (actionError = () =>
                        {

                            ShowError(Language.GetStringByKey("MONITORING_TRIP_MONITORING_ERROR_ALARM_NOTSENT"));

                        }));
                    }
                }

            });

            // ALARM and CLOSE end the page. Whichever comes first, the OK button or the
            // five-second timer, hides the popup and calls ClosePage, and the button also stops
            // the timer.
            if (configUpdate.Tipology == UpdateMonitoring.UpdateType.ALARM || configUpdate.Tipology == UpdateMonitoring.UpdateType.CLOSE)
            {

                Action hideMessage = () =>
                {
                    HideCustomAlert();
                    this.ClosePage();
                };
                SAFENETTimer timerHideMessage = new SAFENETTimer(TimeSpan.FromSeconds(5), hideMessage, "");
                timerHideMessage.Start(false, true);
                Device.BeginInvokeOnMainThread(() =>
                {
                    HideLoader();
                    this.MessageBoxContentView.IsVisible = true;

                    // An alarm shows a red popup with a title and a message. CLOSE shows a green
                    // popup with a single closed message.
                    if (configUpdate.Tipology == UpdateMonitoring.UpdateType.ALARM)
                        this.MessageBoxContentView.Content = PopupView.ShowAlarmMonitoring(Language.GetStringByKey("MONITORING_TRIP_MONITORING_TITLE_ALARM_SENT"), Language.GetStringByKey("MONITORING_TRIP_MONITORING_MSG_ALARM_SENT"), "OK", (EventHandler)((s, even) =>
                        {
                            HideCustomAlert();
                            timerHideMessage.Stop();

                            this.ClosePage();

                        }), Constants.LightRed, Constants.White
                    );
                    else if (configUpdate.Tipology == UpdateMonitoring.UpdateType.CLOSE)
                        this.MessageBoxContentView.Content = PopupView.ShowAlarmMonitoring(Language.GetStringByKey("MONITORING_TRIP_MONITORING_MSG_CLOSED"), "", "OK", (EventHandler)((s, even) =>
                        {
                            HideCustomAlert();
                            timerHideMessage.Stop();

                            this.ClosePage();

                        }), Constants.LightGreen, Constants.White
                    );

                });
            }
        }
        /// <summary>
        /// Handles a confirmation, where sender is a letter button, or null when called from
        /// ConfirmedLive. Cyclic trips send ANSWER and go back to waiting for the next
        /// confirmation. Non-cyclic trips send CLOSE, which shows the closing popup and ends the
        /// page.
        /// </summary>
        private void ConfirmedLiveAndLetter(object sender, EventArgs e)
        {
            answertimer?.Stop();

            string tmpLetter = null;

            var button = sender as Button;
            if (button != null)
            {
                tmpLetter = button.Text;
                // Remembered for the next pad; see GetLetterForCheck.
                letterPressed = tmpLetter;
            }

            UpdateMonitoring configUpdate;
            if (ViewModel.Monitoring.MonitoringConfig.Cyclic)
            {
                configUpdate = new UpdateMonitoring() { Code = tmpLetter, IDMonitoring = ViewModel.Monitoring.ID, Tipology = UpdateMonitoring.UpdateType.ANSWER };
                UpdateTrip(configUpdate);
                ViewModel.Monitoring.ActiveFirstViewTrip = true;
                ViewModel.Monitoring.ActiveSecondViewTrip = false;
                ViewModel.Monitoring.TimePressLetterExpired = false;
                ViewModel.Monitoring.UpdateUI();
                if (ViewModel.Monitoring.MonitoringConfig.Code)
                {
                    UnloadLetterInGrid();
                }


                // The check timer starts again right after the answer request has been scheduled,
                // without waiting for the server.
                timerCheckLetter.Start(true, true);
            }
            else
            {
                answertimer?.Stop();
                timerCheckLetter?.Stop();
                configUpdate = new UpdateMonitoring() { Code = tmpLetter, IDMonitoring = ViewModel.Monitoring.ID, Tipology = UpdateMonitoring.UpdateType.CLOSE };
                UpdateTrip(configUpdate);
            }


        }
        /// <summary>
        /// The confirm button has no letter, so passing a null sender leaves tmpLetter null.
        /// </summary>
        private void ConfirmedLive(object sender, EventArgs e)
        {
            ConfirmedLiveAndLetter(null, e);
        }
        /// <summary>
        /// Here sender is the chosen letter string passed by BtnEndTrip_Clicked, or null. Its
        /// ToString gives the code sent with CLOSE.
        /// </summary>
        private void BtnConfirmLetterEnd_Clicked(object sender, EventArgs e)
        {
            ShowLoader();
            answertimer?.Stop();
            timerCheckLetter?.Stop();

            string tmpLetter = null;
            if (sender != null)
            {
                tmpLetter = sender.ToString();
            }
            UpdateMonitoring configUpdate = new UpdateMonitoring() { Code = tmpLetter, IDMonitoring = ViewModel.Monitoring.ID, Tipology = UpdateMonitoring.UpdateType.CLOSE };
            UpdateTrip(configUpdate);
        }
        private void BtnEndTrip_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.Monitoring.MonitoringConfig.Code)
            {

                // With a code, the end dialog offers a fresh five-letter pad from
                // GetLetterForCheck. The chosen button's Text is passed on as the sender.
                ShowMonitoringCloseTRIP((se, e1) =>
                {
                    BtnConfirmLetterEnd_Clicked(((Button)se).Text, null);
                },
                (se, e1) =>
                {
                    HideCustomAlert();
                }, GetLetterForCheck());

            }
            else
            {
                // Without a code the trip closes at once, with no letter.
                BtnConfirmLetterEnd_Clicked(null, null);
            }
        }

        #endregion

        #region FOLLOWER TRIP

        /// <summary>
        /// sender is the row button, and its BindingContext is the MonitoringAppView item from the
        /// repeater.
        /// </summary>
        public void ViewPosition_Click(object sender, EventArgs e)
        {
            var tap = sender as View;
            var obj = tap?.BindingContext;
            if (obj is MonitoringAppView trip)
            {
                // The lookup runs on the thread pool. A null position opens no map.
                Task.Run(() => GetFollowerPositionAndGO(trip.ID));
            }
        }
        private async Task GetFollowerPositionAndGO(int tripID)
        {
            var latestFollowerPosition = await MonitoringViewModel.GetLastFollowerPosition(tripID);

            if (latestFollowerPosition != null)
            {
                //Go to map
                NavigateToexternalMap(Convert.ToDouble(latestFollowerPosition.Latitude), Convert.ToDouble(latestFollowerPosition.Longitude), null);
            }
        }
        private void NavigateToexternalMap(double LAT, double LON, String add)
        {
            try
            {
                // An address, when given, takes precedence over coordinates. This page passes
                // null, so navigation uses LAT and LON in walking mode.
                if (!string.IsNullOrEmpty(add))
                {
                    CrossExternalMaps.Current.NavigateTo("1SAFENet", add,
                                    "", "", "", "", "",
                                    Plugin.ExternalMaps.Abstractions.NavigationType.Walking);
                }
                else
                {
                    // Any failure to open the map is caught and ignored.
                    CrossExternalMaps.Current.NavigateTo("1SAFENet", LAT, LON,
                                Plugin.ExternalMaps.Abstractions.NavigationType.Walking);
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Removes the row locally first, then tells the server. If the server does not return
        /// true, the row stays gone until the next BackgroundFollowerUpdate replaces the list.
        /// Closing the last followed trip successfully closes the page.
        /// </summary>
        private async void CloseFollowingTrip(object sender, EventArgs e)
        {
            var tap = sender as View;
            var obj = tap?.BindingContext;
            if (obj is MonitoringAppView trip)
            {
                var tripsUpdated = ViewModel.MonitoringFollowed.ToList();
                tripsUpdated.Remove(trip);

                ViewModel.MonitoringFollowed = new ObservableCollection<MonitoringAppView>(tripsUpdated);

                var closeResult = await MonitoringViewModel.CloseFollowMonitoring(trip.ID);

                if (closeResult == true)
                {
                    if (tripsUpdated.Any() == false)
                    {
                        HideCustomAlert();
                        this.ClosePage();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region DISPOSE

        /// <summary>
        /// Empty. ClosePage calls it after stopping timers and detaching handlers, which is where
        /// cleanup actually happens.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Registered only on iOS for an own trip.
        /// </summary>
        private void App_OnSleepHandler()
        {

            this.timeSleepAPP = DateTime.Now;
        }

        /// <summary>
        /// Catches the countdowns up after sleep by adding the seconds asleep, ts, to the check
        /// timer's CountTick. Example, RequestTime 60, TimeToAnswer 30, offset 50: ts 5 gives 55
        /// and waiting continues; ts 20 gives 70, inside the window; ts 40 gives exactly 90, taken
        /// by the jump branch; ts 50 gives 100 and the trip expires.
        /// </summary>
        private void App_OnResumeHandler()
        {
            var ts = Convert.ToInt32((DateTime.Now - timeSleepAPP).TotalSeconds);

            // Nothing to catch up when no check timer exists, as on the following view.
            if (timerCheckLetter == null)
                return;

            var offset = timerCheckLetter.CountTick;

            // Past both the waiting time and the answer time: the same effect as GoToAlarmState.
            if (offset + ts > ViewModel.Monitoring.RequestTime + TimeToAnswer)
            {
                timerCheckLetter.Stop();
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
            else
            {
                if (offset + ts > ViewModel.Monitoring.RequestTime)
                {
                    // Strictly inside the answer window: the window opens and the answer timer is
                    // set to the seconds already used.
                    if (offset + ts > ViewModel.Monitoring.RequestTime && offset + ts < ViewModel.Monitoring.RequestTime + TimeToAnswer)
                    {
                        timerCheckLetter.Stop();
                        if (ViewModel.Monitoring.MonitoringConfig.Code)
                        {
                            LoadForSelectLetter();
                        }
                        else
                        {
                            ViewModel.Monitoring.ActiveFirstViewTrip = false;
                            ViewModel.Monitoring.ActiveSecondViewTrip = true;
                            ViewModel.Monitoring.TimePressLetterExpired = false;

                            if (answertimer == null)
                            {
                                Action action = () =>
                                {
                                    LoadTimerAnswer();
                                };
                                answertimer = new SAFENETTimer(TimeSpan.FromSeconds(1), action, "");
                                answertimer.Start(true, true);
                            }
                            else
                            {
                                answertimer.Stop();
                                answertimer.Start(true, true);
                            }
                            ViewModel.Monitoring.UpdateUI();
                        }

                        // Sets the answer timer to the seconds already spent in the answer window,
                        // so the countdown resumes where it would have been. Example: RequestTime
                        // 60, TimeToAnswer 30, offset 50, ts 20 gives (20 + 50) - 60 = 10 ticks
                        // used and 20 seconds shown as left.
                        answertimer.CountTick = (ts + offset) - ViewModel.Monitoring.RequestTime;
                        this.LoadTimerAnswer();
                    }
                    else
                    {
                        // Reached only when the total equals RequestTime + TimeToAnswer exactly.
                        // The window then opens with a fresh answer countdown instead of expiring.
                        this.jumpTimeWaitAnswer = true;
                        this.UpdateTimerTrip();
                    }
                }
                else
                {
                    // Still waiting: the tick count moves forward. If it lands exactly on
                    // RequestTime, UpdateTimerTrip opens the window at once.
                    timerCheckLetter.CountTick = offset + ts;
                    this.UpdateTimerTrip();
                }
            }
        }

        private void PlaySoundAlert()
        {
            // Plays only while App.IsFourground is true, so alerts raised while the app is in the
            // background make no sound.
            if (App.IsFourground == true)
            {
                player.Play();
            }
        }

    }
}
