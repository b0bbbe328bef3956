/*
 * Acts as the application root. It holds app-wide static state such as downloaded resources,
 * translations, parameters, location text, modules and monitoring configs. It boots to a splash
 * page, picks per-platform layout constants, starts GPS tracking and reacts to connectivity
 * changes. The static Do* helpers either replace Shared.MainPage or push onto its navigation
 * stack, so the constructor must have assigned Shared before any of them runs. Push payloads enter
 * through NotifyClientNewMessage, which switches to the main thread and routes on IsFourground.
 * The lifecycle overrides keep that flag current, raise the sleep and resume events and, on
 * resume, refresh the logged-in user through Check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Pages;
using Crowd.Alerting.Pages.Cyberbullying;
using Crowd.Alerting.Pages.InformationPackModule;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Services;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting
{
	public partial class App : Application
	{
		#region GLOBAL_STATIC

		public static bool IsNetworkReachable;
		public static List<Resources> AllResources { get; set; }
		public static List<LanguageLabel> Translations { get; set; }
		public static List<Parameter> Parameters { get; set; }
		/// <summary>
		/// Assigned by the constructor to the running instance. Every static navigation helper
		/// dereferences it, so none of them may be called before an App has been constructed.
		/// </summary>
		public static App Shared;
		/// <summary>
		/// True from construction and after OnResume, false after OnSleep. NotifyClientNewMessage
		/// and NewNotification read it to decide whether a push is handled in the foreground or
		/// only stored.
		/// </summary>
		public static bool IsFourground;
		public static double ScreenHeight;
		public static double ScreenWidth;
		public static double INSERT_LastValidLatitude { get; set; }
		public static double INSERT_LastValidLongitude { get; set; }
		public static string INSERT_LASTAddressText { get; set; }

		/// <summary>
		/// Running counter that ForceLog prefixes to each log line it sends for a logged-in user
		/// with logging enabled. It is a plain static, so it restarts at zero with each process.
		/// </summary>
		public static int OrderLog;

		public static bool CloseAllMenu;

		/// <summary>
		/// Set by DoHome and DoHomeFromPush. DoHomeFromPushIOSResume and DoSafeNetLinks send push
		/// content to this page whenever it is non-null.
		/// </summary>
		public static NewMapPage customMapPage;
		/// <summary>
		/// Set only by DoInfo and cleared by DoInAppTest, DoHome and DoHomeFromPush. DoSafeNetLinks
		/// uses it only when customMapPage is null.
		/// </summary>
		public static CommunicationPage comPage;
		public static bool ReducedAreaMonitorata;

		public static SAFENETTimer timerUpdateLocation;
		public static SAFENETTimer timerLoadingMapPoint;

		/// <summary>
		/// Both events are raised after IsFourground has been updated, so subscribers already see
		/// the new foreground state.
		/// </summary>
		public static event VoidEventHandler OnSleepHandler;
		public static event VoidEventHandler OnResumeHandler;

		public static ILocationManager ServiceLocation;

		public static List<AlertCategory> Categories { get; set; }
		//Objects From Certified API
		public static CertifiedUserRole CertifiedUserRole;
		public static CertifiedUserMobile CertifiedUser;

		public static bool IsWorking;
		public static List<MonitoringConfigApp> MonitoringConfigs;
		public static List<AppModule> ActiveModules;
		public static List<AppModule> GroupModule;

		public static int LinksUser;
		public static List<AlertMap> AlertNotification;

		public static List<MonitoringConfigCertUser> MonitoringConfigsCertUser;
		public static List<SafeNetLink> MonitoringLinks;

		public static int? AlertNotificationTotalCount;

		public static ObservableCollection<Event> EventsAvailable;
		public static ObservableCollection<AppGroupService> GroupServiceAvailable;

		public static string LASTAddressText { get; set; }
		public static string LASTLocalityUSER { get; set; }
		public static string LASTCountryCodeUSER { get; set; }
		public static bool ReloadLASTLocalityUSER { get; set; }
		public static List<AppOnboarding> OnBoardingSteps { get; set; }

		public static List<Guid?> IdsGroupMonitoringArea { get; set; }

		#endregion

		#region INIT
		public App()
		{
			// Loads the resources declared in App.xaml before any page below is created.
			InitializeComponent();
			LogTime("************1SAFE INIZIALIZATION************");
			// Assigned before any page exists, because pages and helpers reach the app through
			// this static.
			Shared = this;
			IsFourground = true;
			LASTLocalityUSER = "";
			ReloadLASTLocalityUSER = false;
			//Initialize push helper, must be around early
			var push = PushHelper.Shared;

			// The splash page becomes the first root, wrapped in a NavigationPage with its bar
			// hidden. Later Do* helpers replace or push onto this root.
			var splashPage = new SplashPage();
			MainPage = new NavigationPage(splashPage);
			NavigationPage.SetHasNavigationBar(splashPage, false);

			if (Device.RuntimePlatform.ToUpper() == "IOS")
			{
				if (App.ScreenHeight >= 812)
				{
					AppModel = "X";
					ToolbarHeight = 40;
					ButtonBigHeight = 86;
				}
				else
				{
					AppModel = "I";
					ToolbarHeight = 35;
					ButtonBigHeight = 60;
				}
			}
			else
			{
				AppModel = "A";
				ToolbarHeight = 45;
				ButtonBigHeight = 60;
			}
			#region GPS
			// Only iOS and Android start a position listener; any other platform starts none.
			if (Device.RuntimePlatform == "iOS")
			{
				GPSUtility.StartListenerTrackPosition();
			}
			if (Device.RuntimePlatform == "Android")
			{
				GPSUtility.StartListenerTrackPositionAndroid();
			}
			#endregion
			// Records the first launch only once. Later launches keep the stored date.
			if (!Settings.FirstOpenDate.HasValue)
			{
				Settings.FirstOpenDate = DateTime.Now;
			}
			// From here on, every report of the device becoming connected runs CheckOfflineAlert
			// again.
			CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

			CheckOfflineAlert();
		}
		#endregion
		/// <summary>
		/// The token is always stored, even when empty. It is registered with the server only when
		/// it is non-empty and a user is logged in. The method is async void, so the caller does
		/// not wait for registration to finish.
		/// </summary>
		public async void SavePushToken(string token)
		{
			Settings.PushToken = token;
			if (!string.IsNullOrEmpty(token) && Settings.UserLoggedIn != null)
			{
				using (var service = new RestService())
				{
					await service.RegisterDevice(token, Settings.UserLoggedIn.ID);
				}
			}
		}

		public void NewNotification(string messageBody, string messageTitle, string messageType, string messageObject, string messageUser)
		{
			// Settings.LastPush is cleared before the listener handles the new push object. When
			// the app is in the background, CheckPushOnPushOpen then runs.
			Settings.LastPush = null;
			PushObject obj = new PushObject(messageBody, messageTitle, messageType, messageObject, messageUser);
			var pl = new CrossPushNotificationListener();
			pl.OnMessageReceive(obj, Device.RuntimePlatform);
			if (!IsFourground)
			{
				CheckPushOnPushOpen();
			}
		}

		public static void NotifyClientNewMessage(string messageBody, string messageTitle, string messageType, string messageObject, string messageUser)
		{
			// In the background the listener only takes the push (POSITION, LOGOUT, LastPush); the page opens when the
			// notification is tapped (MainActivity hands it to NewNotification).
			Device.BeginInvokeOnMainThread(() =>
			{
				// The null-conditional skips the foreground path when no App instance has been
				// assigned yet.
				if (IsFourground) Shared?.NewNotification(messageBody, messageTitle, messageType, messageObject, messageUser);
				else new CrossPushNotificationListener().OnMessageReceive(new PushObject(messageBody, messageTitle, messageType, messageObject, messageUser), Device.RuntimePlatform);
			});
		}

        #region LOG
        /// <summary>
        /// DateTime.MinValue tells the other overload that no explicit start time was given.
        /// </summary>
        public static void LogTime(string log)
        {
            LogTime(log, DateTime.MinValue);
        }

        /// <summary>
        /// With MinValue, the overall start is set on the first call only, and the previous-call
        /// mark is set from it the first time. Any other dt resets the overall start. The
        /// previous-call mark then moves to now. Example: a first call at t=0s sets both marks; a
        /// call at t=5s yields a total of 5s and a delta of 5s; one at t=7s yields 7s and 2s.
        /// </summary>
        public static void LogTime(string log, DateTime dt)
        {
            if (dt == DateTime.MinValue)
            {
                if (dtLOGStart == DateTime.MinValue)
                {
                    dtLOGStart = DateTime.Now;
                }

                if (dtLOGOldStart == DateTime.MinValue)
                {
                    dtLOGOldStart = dtLOGStart;
                }
            }
            else
            {
                dtLOGStart = dt;
            }
            DateTime dtLOGNow = DateTime.Now;
            var totalTime = dtLOGNow - dtLOGStart;
            var delta = dtLOGNow - dtLOGOldStart;
            dtLOGOldStart = DateTime.Now;
        }

        /// <summary>
        /// Keeps the text after the last '/'. Example: "a/b/XYZ" stores "XYZ". With a trailing
        /// slash the last segment is empty and nothing is stored. A link with no '/' stores the
        /// whole string. Split always returns at least one element, so the count check always
        /// passes.
        /// </summary>
        public void SaveInvitationCodeFromLink(string link)
        {
            if (!string.IsNullOrEmpty(link))
            {
                var splitLink = link.Split('/').ToList();
                if (splitLink.Count > 0)
                {
                    var last = splitLink.Count - 1;
                    var code = splitLink[last];
                    if (!string.IsNullOrEmpty(code))
                    {
                        Settings.InvitationCode = code;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sends only on Android, and only when parameter ENABLE_APP_LOG is exactly "1". For a
        /// logged-in user, their EnableLog must also be set; OrderLog is then incremented and
        /// prefixed, so the third such call sends "3 message". Without a login, the line is sent
        /// unnumbered and the counter is left unchanged.
        /// </summary>
        public static async Task ForceLog(string log, string area, string operation)
        {
            if (Device.RuntimePlatform == "Android")
            {
                var enabled = Settings.GetParameterValue("ENABLE_APP_LOG");
                if (!enabled.Contains("#") && enabled == "1")
                {
                    using (var service = new RestService())
                    {
                        if (Settings.IsLoggedIn)
                        {
                            if (Settings.UserLoggedIn.EnableLog)
                            {
                                OrderLog = OrderLog + 1;
                                await service.InsertAPPLog(OrderLog.ToString() + " " + log, area, operation);
                            }
                        }
                        else
                        {
                            await service.InsertAPPLog(log, area, operation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ForceLog, this runs on every platform and ignores ENABLE_APP_LOG and EnableLog.
        /// It sends only for a logged-in user and adds no counter prefix.
        /// </summary>
        public static async Task ForceLogForAll(string log, string area, string operation)
        {
            using (var service = new RestService())
            {
                if (Settings.IsLoggedIn)
                {
                    await service.InsertAPPLog(log, area, operation);
                }
            }
        }

        #region App Working Methods

        void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Only transitions to connected trigger work; disconnections are ignored.
            if (e.IsConnected)
            {
                CheckOfflineAlert();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Adds the current version and build to Xamarin.Essentials' version history, which its
            // first-launch queries rely on.
            VersionTracking.Track();

            // Each start gets a fresh Session object.
            Settings.UserSession = new Session();
            AlreadyTappedMapPinPage = false;
        }

        protected override void OnSleep()
        {
            // The flag is cleared before the handlers run, so pushes arriving from this point take
            // the background path.
            IsFourground = false;
            if (OnSleepHandler != null)
            {
                OnSleepHandler();
            }
            base.OnSleep();

        }

        /// <summary>
        /// Order: the tap flag is reset and the app is marked foreground before the handlers run.
        /// The user refresh follows, and CheckOfflineAlert runs last.
        /// </summary>
        protected override void OnResume()
        {
            AlreadyTappedMapPinPage = false;
            base.OnResume();
            IsFourground = true;
            if (OnResumeHandler != null)
            {
                OnResumeHandler();
            }


            if (Settings.IsLoggedIn == true)
            {
                // Check is started without await, so OnResume returns while the user and resource
                // status refresh is still running.
                if (Settings.IsLoggedIn && CrossConnectivity.Current.IsConnected)
                {
                    Check();
                }
            }

            CheckOfflineAlert();
        }
        #endregion

        #region APP PAGES
        /// <summary>
        /// Helpers that assign Shared.MainPage discard the previous root and its back stack.
        /// Helpers that call PushAsync or PushModalAsync add onto the current stack instead.
        /// </summary>
        public static void DoInAppTest()
        {
            comPage = null;
            var inApp = new InAppTest();
            NavigationPage.SetHasNavigationBar(inApp, false);
            Shared.MainPage = new NavigationPage(inApp);
        }

        public static void DoHome()
        {
            comPage = null;
            // The new map page is kept in customMapPage so later pushes can be routed into it
            // without navigating.
            customMapPage = new NewMapPage();
            NavigationPage.SetHasNavigationBar(customMapPage, false);
            Shared.MainPage = new NavigationPage(customMapPage);
        }

        public static void DoHomeFromPush(PushObject pushObj)
        {
            comPage = null;
            // Same as DoHome, but the push is handed to the map page's constructor.
            customMapPage = new NewMapPage(pushObj);
            NavigationPage.SetHasNavigationBar(customMapPage, false);
            Shared.MainPage = new NavigationPage(customMapPage);
        }

        /// <summary>
        /// Reuses the existing map page and does nothing if there is none. The push type is read
        /// from Settings.LastPush, which must therefore be set whenever a map page exists.
        /// Monitoring-all, monitoring-error and SAFENETLINK pushes load with an empty id; any other
        /// type uses the argument's IDObject.
        /// </summary>
        public static void DoHomeFromPushIOSResume(PushObject pushObj)
        {
            if (customMapPage != null)
            {
                if (Settings.LastPush.Type() == PushObject.PushType.MONITORING_ALL ||
                    Settings.LastPush.Type() == PushObject.PushType.MONITORING_ERROR ||
                    Settings.LastPush.Type() == PushObject.PushType.SAFENETLINK)
                {
                    customMapPage.LoadPushInfo("");
                }
                else
                {
                    customMapPage.LoadPushInfo(pushObj.IDObject);
                }
            }
        }

        public static void DoBlock()
        {
            var block = new BlockPage();
            NavigationPage.SetHasNavigationBar(block, false);
            Shared.MainPage = new NavigationPage(block);
        }

        /// <summary>
        /// The page is shown modally inside its own NavigationPage. If the root is not a
        /// NavigationPage, nothing is shown.
        /// </summary>
        public static void DoUserAddress(bool fromRegistration)
        {
            var page = new UserAddressPage(false, fromRegistration);
            NavigationPage.SetHasNavigationBar(page, false);
            if (Shared.MainPage is NavigationPage nav)
            {
                nav.Navigation.PushModalAsync(new NavigationPage(page));
            }
        }

        public static void DoProfile(bool goToPoints = false)
        {
            var profile = new ProfilePage(goToPoints);
            NavigationPage.SetHasNavigationBar(profile, false);
            // Pushed onto the current stack without awaiting the navigation.
            Shared.MainPage.Navigation.PushAsync(profile);
        }

        public static void DoInfo()
        {
            // Replaces the root and keeps a reference in comPage. customMapPage is left as it was,
            // so DoSafeNetLinks still prefers the map page if one was created earlier.
            comPage = new CommunicationPage();
            NavigationPage.SetHasNavigationBar(comPage, false);
            Shared.MainPage = new NavigationPage(comPage);
        }

        /// <summary>
        /// With a push, IDObject must parse as a Guid. The request is shown on the map page first,
        /// otherwise on the communication page, otherwise nowhere. An unparsable id shows nothing.
        /// Without a push, the SafeNetLinks list page is pushed onto the stack.
        /// </summary>
        public static void DoSafeNetLinks(PushObject pushObject = null)
        {
            if (pushObject != null)
            {
                if (Guid.TryParse(pushObject.IDObject, out var idSafenetLink))
                {
                    if (customMapPage != null)
                    {
                        customMapPage.Show1SAFENETLINKRequest(idSafenetLink, pushObject.Message);
                    }
                    else if (comPage != null)
                    {
                        comPage.Show1SAFENETLINKRequest(idSafenetLink, pushObject.Message);
                    }

                }
            }
            else
            {
                var safeNetLinksPage = new SafeNetLinksPage();
                NavigationPage.SetHasNavigationBar(safeNetLinksPage, false);

                Shared.MainPage.Navigation.PushAsync(safeNetLinksPage);
            }
        }
        public static void DoSafeEventsPage()
        {
            var eventsPage = new EventsPage();
            NavigationPage.SetHasNavigationBar(eventsPage, false);

            Shared.MainPage.Navigation.PushAsync(eventsPage);

        }

        /// <summary>
        /// Shown modally without a NavigationPage wrapper.
        /// </summary>
        public static void DoOnboaringPage(string title, string functionKey)
        {
            var monitoringOnboarding = new OnboardingPage(title, functionKey);
            NavigationPage.SetHasNavigationBar(monitoringOnboarding, false);
            Shared.MainPage.Navigation.PushModalAsync(monitoringOnboarding);
        }

        public static void DoRequestServicePage(AppGroupService gService, EventHandler doAfterSend)
        {
            // doAfterSend is passed to the page, which decides when to invoke it.
            var reqPage = new RequestServicePage(gService, doAfterSend);
            NavigationPage.SetHasNavigationBar(reqPage, false);

            Shared.MainPage.Navigation.PushModalAsync(reqPage);
        }

        public static void DoNotificationPage()
        {
            var notificationPage = new NotificationPage();
            NavigationPage.SetHasNavigationBar(notificationPage, false);

            Shared.MainPage.Navigation.PushAsync(notificationPage);
        }

        public static void DoCreateAlert(Action<string> action)
        {
            // The callback goes to the page, which shows modally over the current root.
            var createAlert = new CreateAlertPage(action);
            NavigationPage.SetHasNavigationBar(createAlert, false);

            Shared.MainPage.Navigation.PushModalAsync(createAlert);
        }
        public static void DoMyAlert()
        {
            var myAlertPage = new MyAlertPage();
            NavigationPage.SetHasNavigationBar(myAlertPage, false);

            Shared.MainPage.Navigation.PushAsync(myAlertPage);
        }

        /// <summary>
        /// Replaces the root rather than pushing, so the previous stack is discarded.
        /// </summary>
        public static void DoFotoFullScreen()
        {
            var fullScreenPage = new FullScreenImagePage();
            NavigationPage.SetHasNavigationBar(fullScreenPage, false);
            Shared.MainPage = new NavigationPage(fullScreenPage);
        }

        public static void DoTestLocation()
        {
            var testLocationPage = new TestLocationPage();
            NavigationPage.SetHasNavigationBar(testLocationPage, false);

            // Replaces the root in the same way as DoFotoFullScreen.
            Shared.MainPage = new NavigationPage(testLocationPage);
        }

        public static void DoCyberServicePage()
        {
            var CybServicePage = new EmergencyServicePage();
            NavigationPage.SetHasNavigationBar(CybServicePage, false);
            Shared.MainPage.Navigation.PushAsync(CybServicePage);
        }
        public static void DoGeneralOnBoarding()
        {
            // The same onboarding page as DoOnboaringPage, with an empty title and the key
            // "GENERAL".
            var generalOnboarding = new OnboardingPage("", "GENERAL");
            NavigationPage.SetHasNavigationBar(generalOnboarding, false);
            Shared.MainPage.Navigation.PushModalAsync(generalOnboarding);
        }


        /// <summary>
        /// When logout is true, the session fields are cleared. This is a subset of DoLogout: the
        /// download flags and PersonalInfoAlreadySet are left unchanged. In both cases the login
        /// page becomes the new root.
        /// </summary>
        public static void DoLogin(bool logout)
        {
            if (logout)
            {
                Settings.Logout();
                Settings.UserLoggedIn = null;
                Settings.TokenLogin = "";
                Settings.TelephoneNumber = "";
                Settings.LoginAction = "LOGIN";
                Settings.BackgroundGPS = true;
                UnreadedNotification = 0;
            }
            var loginPage = new LoginPage();
            NavigationPage.SetHasNavigationBar(loginPage, false);
            Shared.MainPage = new NavigationPage(loginPage);
        }

        /// <summary>
        /// Shows LoginPage as a new root, the same result as DoLogin(false). SplashPage is shown by
        /// DoForceSplash.
        /// </summary>
        public static void DoSplash()
        {
            var loginPage = new LoginPage();
            NavigationPage.SetHasNavigationBar(loginPage, false);
            Shared.MainPage = new NavigationPage(loginPage);
        }

        public static void DoForceSplash()
        {
            var page = new SplashPage();
            NavigationPage.SetHasNavigationBar(page, false);
            Shared.MainPage = new NavigationPage(page);
        }

        public static void DoLogout()
        {
            Settings.Logout();
            Settings.UserLoggedIn = null;
            Settings.TokenLogin = "";
            Settings.TelephoneNumber = "";
            Settings.LoginAction = "LOGIN";
            // The three download flags make the next session fetch resources, parameters and
            // translations again.
            Settings.NeedDownloadResources = true;
            Settings.NeedDownloadAppParameters = true;
            Settings.NeedDownloadTranslations = true;
            Settings.BackgroundGPS = true;
            Settings.PersonalInfoAlreadySet = false;
            UnreadedNotification = 0;
            // Ends on the login page through DoSplash.
            DoSplash();
        }

        public static void DoMonitoringConfigPage(MonitoringConfigApp monitoringConfigApp, string title)
        {
            var monitoringsetupPage = new MonitoringSetupPage(monitoringConfigApp, title);
            NavigationPage.SetHasNavigationBar(monitoringsetupPage, false);
            // Pushed onto the current stack; the config and title go to the page.
            Shared.MainPage.Navigation.PushAsync(monitoringsetupPage);
        }

        public static void DoMonitoringStartPage(MonitoringConfigApp monitoringConfigApp, string functionKey, string title)
        {
            var startMonitoringPage = new StartMonitoringPage(monitoringConfigApp, functionKey, title);
            NavigationPage.SetHasNavigationBar(startMonitoringPage, false);
            Shared.MainPage.Navigation.PushAsync(startMonitoringPage);
        }


        public static void DoCyberbullyingPage()
        {
            var page = new StartCyberbullyingPage();
            NavigationPage.SetHasNavigationBar(page, false);
            Shared.MainPage.Navigation.PushAsync(page);
        }

        public static void DoInformationPackModulePage(AppModule module)
        {
            var page = new StartInformationPackModulePage(module);
            NavigationPage.SetHasNavigationBar(page, false);
            Shared.MainPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// The cast selects the single-view overload. With a null view, no page is built, so the
        /// call either puts an already open monitoring page into its alarm state or pops every
        /// modal page.
        /// </summary>
        public static void DoMonitoringPageFromPush(PushObject pushObject)
        {
            DoMonitoringPage((MonitoringAppView)null, pushObject);
        }

        /// <summary>
        /// If a MonitoringFunctionPage is already in the modal stack, it is switched to its alarm
        /// state and the method returns, so any page built above is discarded. Otherwise all modals
        /// are popped without animation and the new page, if any, is pushed. Example: two unrelated
        /// modals open → both popped, then the new page pushed.
        /// </summary>
        public static async void DoMonitoringPage(MonitoringAppView monitoringApp, PushObject pushObject = null)
        {
            MonitoringFunctionPage monitoringfunctionPage = null;
            if (monitoringApp != null)
            {
                monitoringfunctionPage = new MonitoringFunctionPage(monitoringApp, pushObject);
                NavigationPage.SetHasNavigationBar(monitoringfunctionPage, false);
            }

            if (Shared.MainPage.Navigation.ModalStack.Any())
            {
                var find = Shared.MainPage.Navigation.ModalStack.FirstOrDefault(x => x is MonitoringFunctionPage);
                if (find != null)
                {
                    if (find is MonitoringFunctionPage mf)
                    {
                        mf.GoToAlarmState();
                        return;
                    }
                }
            }

            if (Shared.MainPage.Navigation.ModalStack.Any())
            {
                // Read once before the loop because each pop shrinks ModalStack.
                int modalCount = Shared.MainPage.Navigation.ModalStack.Count;
                for (int i = 0; i < modalCount; i++)
                {

                    await Shared.MainPage.Navigation.PopModalAsync(false);

                }
            }

            if (monitoringfunctionPage != null)
            {
                await Shared.MainPage.Navigation.PushModalAsync(monitoringfunctionPage);
            }
        }

        /// <summary>
        /// Unlike the single-view overload, this never reuses an open page: it always pops every
        /// modal and then shows the follower page.
        /// </summary>
        public static async void DoMonitoringPage(List<MonitoringAppView> monitoringFollowed, PushObject pushObject = null)
        {
            var followerPage = new MonitoringFollowerPage(monitoringFollowed, pushObject);
            NavigationPage.SetHasNavigationBar(followerPage, false);
            if (Shared.MainPage.Navigation.ModalStack.Any())
            {
                // Each PopModalAsync is awaited in turn. The count is read once before the loop
                // because each pop shrinks the ModalStack. The follower page is pushed after the
                // pops finish.
                int modalCount = Shared.MainPage.Navigation.ModalStack.Count;
                for (int i = 0; i < modalCount; i++)
                {
                    await Shared.MainPage.Navigation.PopModalAsync(false);

                }
            }

            await Shared.MainPage.Navigation.PushModalAsync(followerPage);
        }

        #endregion
        private async void CheckOfflineAlert()
        {
            if (!string.IsNullOrEmpty(Settings.LastAlertCodeOffline))
            {
            }
        }
        /// <summary>
        /// Looks up the active user by phone. On error or missing data with no cached user, the
        /// user is logged out and sent to login. With a cached user, that user is kept and the
        /// status refresh is skipped. On success the user is stored and the server's resource
        /// status is copied into Settings.
        /// </summary>
        public static async Task<string> Check()
        {
            using (var service = new RestService())
            {
                var user = await service.GetActiveUserByPhone();

                if (user.Error || user.DataObject == null)
                {
                    if (Settings.UserLoggedIn == null)
                    {
                        App.DoLogin(true);
                        return "";
                    }
                }
                if (!user.Error && user.DataObject != null)
                {
                    Settings.UserLoggedIn = user.DataObject;
                    // The status call uses the freshly returned user's ID. If it fails, the
                    // existing Settings flags stay untouched.
                    var response = await service.GetUserResourcesStatus(user.DataObject.ID);
                    if (!response.Error && response.DataObject != null)
                    {
                        Settings.NeedDownloadResources = response.DataObject.DownloadResources;
                        Settings.NeedDownloadAppParameters = response.DataObject.DownloadParameters;
                        Settings.NeedDownloadTranslations = response.DataObject.DownloadTranslations;
                        Settings.BackgroundGPS = response.DataObject.BackgroundGPS;
                        Settings.AlertShowLimit = response.DataObject.AlertShowLimit;
                        Settings.FlagPersonalDataProtection = response.DataObject.FlagPersonalDataProtection;
                        Settings.FlagLicenseRestriction = response.DataObject.FlagLicenseRestriction;
                        Settings.FlagTermsOfUse = response.DataObject.FlagTermsOfUse;
                        // A missing value from the server counts as false.
                        App.AlreadyRateApp = response.DataObject.AlreadyRateApp.GetValueOrDefault();
                    }
                }
            }
            // Every path returns an empty string, so callers can only await completion.
            return "";
        }

        /// <summary>
        /// Returns null when no user is logged in. Otherwise it returns the response's DataObject
        /// as it is, whereas GetProfileCertifiedRole returns null when Error is set.
        /// </summary>
        public static async Task<CertifiedUserMobile> GetCertifiedUserMobile()
        {
            using (var service = new RestService())
            {
                if (Settings.IsLoggedIn && Settings.UserLoggedIn != null)
                {
                    var response = await service.GetCertifiedUserMobile(Settings.UserLoggedIn.ID);
                    return response.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// No login check is made here. A response with Error set yields null; otherwise its
        /// DataObject is returned.
        /// </summary>
        public static async Task<CertifiedUserRole> GetProfileCertifiedRole()
        {
            using (var service = new RestService())
            {
                var response = await service.GetProfileCertifiedRole();
                if (!response.Error)
                {
                    return response.DataObject;
                }
            }
            return null;
        }
    }
}
