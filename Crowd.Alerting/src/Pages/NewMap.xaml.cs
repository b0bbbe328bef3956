/*
 * Builds and runs the main map screen. Both constructors start LoadMapPageAsync without waiting
 * for it, and they load the remaining user data and a store-review check on the thread pool.
 * LoadMapPageAsync starts location tracking, creates a CustomMap sized to the screen, loads nearby
 * alerts through LoadPinForMap and then handles any pending push. DrawPinOnMap redraws every pin
 * from listAlert, listCertifiedUserPosition, listPOI, App.UserAreas and the last GPS fix, and
 * removes pins that were not redrawn. Reloads come from a one-minute timer, from location updates
 * and from VisibleRegion changes, which CheckReloadOnMoveAsync compares with the centre and radius
 * stored in App. Background work sends its UI changes back to the main thread through
 * Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Renderers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using FFImageLoading.Forms;
using Plugin.Geolocator;
using System.Net.NetworkInformation;
using System.ComponentModel;
using Crowd.Alerting.Pages.Monitoring;
using Xamarin.Forms.Shapes;
using System.Threading.Tasks;
using Plugin.StoreReview;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Map page built on BasePage with a MapViewModel. FooterContentView, MainContentView,
    /// FunctionPanelView, MessageBoxContentView, alertFromPush and the other members used here
    /// without a declaration come from that base.
    /// </summary>
    public class NewMapPage : BasePage<MapViewModel>
    {

        /// <summary>
        /// Time of the most recent pin load. Both constructors refresh it, and so does every call
        /// to LoadPinForMap.
        /// </summary>
        public DateTime lastMoveRegion;
        /// <summary>
        /// Set to true just before the page moves the map itself: the first centring, the focus on
        /// a pushed alert and the centre button.
        /// </summary>
        public bool APPMoveAction;
        public bool MoveVisibleRegion;
        /// <summary>
        /// Guard for Service_LocationUpdated. While it is true, new GPS callbacks return at once
        /// and are dropped, not queued. The finally block of that handler lowers it again, even
        /// when the handler throws.
        /// </summary>
        public bool LocationUpdateInProgress;
        private DateTime dtOldStart;
        private AbsoluteLayout absButtonRed;
        private StackLayout layout;
        /// <summary>
        /// Created in GenerateMap_Step2. DrawPinOnMap, LoadPushInfo, the button handlers and
        /// CheckReloadOnMoveAsync all dereference it, so they must run after that assignment.
        /// </summary>
        public CustomMap customMap;
        public Crowd.Alerting.Models.Alert singleAlert;
        private Label lblAddressFromPin;
        /// <summary>
        /// Reset to false each time a pushed alert is focused and opened through
        /// CustomMap_ClickedCustom.
        /// </summary>
        public bool isDetailExpanded;
        public bool HasSubcategory;
        /// <summary>
        /// Raised while the page loads the map, loads pins, handles a push or runs a button action,
        /// and lowered when that work ends.
        /// </summary>
        public bool SkipMapReloadOnTrigger;
        public int mapCounterReloaderBackground;
        public int mapCounterReloaderActive;
        public int backgroundMoltiplier;
        public int activeMoltiplier;
        public event EventHandler ClickedCustom;
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
        public int MilliSecondMoveRegion = 300;
        /// <summary>
        /// Last POI precision level, taken from Utility.GetPrecisionFromKM. It starts at 1.
        /// CheckReloadOnMoveAsync reloads the POIs whenever the visible radius maps to a different
        /// level.
        /// </summary>
        public int CurrentPrecision = 1;
        #region PResentation Var
        /// <summary>
        /// Alerts returned by the last GetAlertNearToMeINMAP call. Each LoadPinForMap replaces the
        /// whole list rather than merging into it, and DrawPinOnMap rebuilds the alert pins from
        /// it.
        /// </summary>
        List<Crowd.Alerting.Models.Alert> listAlert = new List<Crowd.Alerting.Models.Alert>();
        /// <summary>
        /// Positions of other certified users, replaced by LoadOtherCityAngel.
        /// CustomMap_ClickedCustom also searches it to find the user behind a tapped pin.
        /// </summary>
        List<CertifiedUserPosition> listCertifiedUserPosition = new List<CertifiedUserPosition>();
        /// <summary>
        /// Points of interest for the visible region, replaced by LoadPOI. CustomMap_ClickedCustom
        /// searches it to find the POI behind a tapped pin.
        /// </summary>
        List<POIMap> listPOI = new List<POIMap>();
        #endregion


        /// <summary>
        /// Plain entry point with no push. The constructor returns before the map exists, because
        /// only the synchronous start of LoadMapPageAsync runs here. The background tasks run
        /// alongside it in no fixed order.
        /// </summary>
        public NewMapPage()
        {
            lastMoveRegion = DateTime.Now;

#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("Costructour NEW MAP PAGE with Trip", "MAPPAGE", "Costructour");

            });
#pragma warning restore CS4014

            // Not awaited. The map centre, the radius, the reload timer and the footer layout are
            // set before the first await that yields. The map itself is built after that point,
            // once the constructor has returned.
            LoadMapPageAsync(null);
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await LoadInfoAsync();
            });
#pragma warning restore CS4014

#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await RateAppOnStore();
            });
#pragma warning restore CS4014

            IAnalyticsShared.LogEvent("NewMapPage", "MAPPAGE", "OPENMAPPAGE");
        }
        /// <summary>
        /// Makes sure the trip check and the link loading run only on the first OnAppearing of this
        /// page instance, not on every return to the page.
        /// </summary>
        bool isFirstLoad = true;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            #region Check first open
            if (isFirstLoad)
            {
                //carico tutto in parallelo non devo bloccare l'interfaccia
                Task.Run(() =>
                {
                    CheckExistingTripOnAppStart();
                    LoadSafeNetLink();
                });
                isFirstLoad = false;
            }


            #endregion

        }
        /// <summary>
        /// Entry point used when the page opens from a notification. A non-null push is saved
        /// before loading, and an alert push may receive extra pin handling. Unlike the
        /// parameterless constructor, this one logs no analytics event.
        /// </summary>
        public NewMapPage(PushObject pObj)
        {


            lastMoveRegion = DateTime.Now;
            if (pObj != null)
            {
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    await App.ForceLog("Costructour NEW MAP PAGE with Push", "MAPPAGE", "Costructour");

                });
#pragma warning restore CS4014
                // LoadPushInfo finds the push type and target id in Settings.LastPush, not in the
                // argument. The push therefore has to be stored before LoadMapPageAsync reaches
                // CheckPushMessage.
                Settings.LastPush = pObj;
                LoadMapPageAsync(pObj);
            }
            else
            {
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    await App.ForceLog("Costructour NEW MAP PAGE simple", "MAPPAGE", "Costructour");

                });
#pragma warning restore CS4014
                LoadMapPageAsync(null);
            }

#pragma warning disable CS4014
            Task.Run(async () =>
            {
                //carico tutto in parallelo non devo bloccare l'interfaccia
                await LoadInfoAsync();
            });
#pragma warning restore CS4014

#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await RateAppOnStore();
            });
#pragma warning restore CS4014

        }
        /// <summary>
        /// Prepares the page in a fixed order. It seeds the load centre from the last fix, reads
        /// the radius, starts the reload timer, hooks app resume, builds the footer and awaits
        /// GenerateMap. Only then does it check the push, because push handling moves and selects
        /// pins on customMap.
        /// </summary>
        private async Task LoadMapPageAsync(PushObject pObj)
        {
            // This centre is the point that ReloadTimerMap loads around and that
            // CheckReloadOnMoveAsync measures map moves from, until the user pans far enough to
            // replace it.
            App.LastLATCenterPoint = Settings.LastValidLatitude;
            App.LastLONCenterPoint = Settings.LastValidLongitude;
            // APP_KM_RADIUS_MYPOS must be an integer string. myKMRadius later follows the zoom
            // level, while myInitialKMRadius keeps this starting value.
            App.myKMRadius = int.Parse(Settings.GetParameterValue("APP_KM_RADIUS_MYPOS"));
            App.myInitialKMRadius = App.myKMRadius;
            // Every minute the timer callback hands ReloadTimerMap to the thread pool.
            // ReloadTimerMap does nothing unless the app is in the foreground.
            App.timerLoadingMapPoint = new SAFENETTimer(TimeSpan.FromMinutes(1), () =>
            {
                Task.Run(async () =>
                {
                    await ReloadTimerMap();
                });
            }, "");
            App.timerLoadingMapPoint.Start(true, true);
            // On resume the old timer is stopped and replaced with a new one, and a reload runs at
            // once. The pins then catch up straight away instead of waiting up to a minute.
            App.OnResumeHandler += () =>
            {
                App.timerLoadingMapPoint.Stop();
                App.timerLoadingMapPoint = new SAFENETTimer(TimeSpan.FromMinutes(1), () =>
                {
                    Task.Run(async () =>
                    {
                        await ReloadTimerMap();
                    });
                }, "");
                App.timerLoadingMapPoint.Start(true, true);
                Task.Run(async () =>
                {
                    await ReloadTimerMap();
                });
            };
            timerIntervallTotal = Settings.GetParameterValueInt("SAFENET_TRIP_ANSWER_TIME_TIMER");
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("START LOADING MAP", "MAPPAGE", "LoadMapPage");
            });
#pragma warning restore CS4014
            App.ForceReloadMapOnSLChange = false;
            App.CurrentPage = Constants.PageType.MAP;
            // Transparent layout aligned to the top-left corner, placed in the footer and kept in
            // absButtonRed.
            absButtonRed = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            FooterContentView.Content = absButtonRed;
            FooterContentView.IsVisible = true;

            // The initial alert load and centring finish here, before the push check below can
            // select a pin or open a page.
            await GenerateMap();
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("END LOADING MAP", "MAPPAGE", "LoadMapPage");
            });
#pragma warning restore CS4014
#pragma warning disable CS4014
            // CheckPushMessage is async void, so this task finishes as soon as that method reaches
            // its first await that yields.
            Task.Run(() =>
            {
                CheckPushMessage(pObj);

            });
#pragma warning restore CS4014
        }
        /// <summary>
        /// Shows the full-page loader and attaches the GPS listener, which starts filling
        /// Settings.LastValidLatitude/Longitude. It then starts the no-position watchdog and awaits
        /// GenerateMap_Step2, which hides the loader again.
        /// </summary>
        public async Task GenerateMap()
        {
            ShowLoader();
            App.ForceLog("START LISTENER FOR POSITION", "MAPPAGE", "GenerateMap");
            SkipMapReloadOnTrigger = true;

            FunctionPanelView.IsVisible = true;
            StartStopTrackingOpendedApp(true);
            App.ForceLog("END LISTENER FOR POSITION", "MAPPAGE", "GenerateMap");


            // Device.StartTimer repeats for as long as the callback returns true. This callback
            // always returns true, so the check runs every 10 seconds for the life of the app.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                Task.Run(async () =>
                {
                    // The check runs on the main thread. The no-position label appears on every
                    // tick while App.NoPositionRetrieved is set. The longer message appears only
                    // once, because NoPositionRetrievedGoCountry is cleared after it is shown.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (App.NoPositionRetrieved)
                        {
                            App.ForceLog("NO POSITION RETRIEVED", "MAPPAGE", "GenerateMap");
                            if (Settings.NoPositionRetrievedGoCountry)
                            {
                                ShowMessage(Language.GetStringWithCharByString("MEX_NoPositionRetrieved"), true);
                                Settings.NoPositionRetrievedGoCountry = false;
                            }
                            ShowGenericNoPosition(Language.GetStringWithCharByString("MEX_NoPositionRetrievedLabel"));
                        }
                    });
                });

                return true;
            });
            await GenerateMap_Step2();

        }
        /// <summary>
        /// Builds the map control and its layout. It loads the certified-user data in the
        /// background, hooks the region and pin-click events, loads the first pins and centres the
        /// map. It then hides the loader and, if needed, asks for the consent flags.
        /// </summary>
        private async Task GenerateMap_Step2()
        {
            #region carico la certificazione dell'utente se ce l'ho
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await GetInfoCertifiedUser();
            });
#pragma warning restore CS4014
            #endregion

            #region creo la mappa e gli aggancio gli eventi

            App.ForceLog("CREATE MAP WITH SIZE W:" + App.ScreenWidth.ToString() + " H:" + App.ScreenHeight.ToString(), "MAPPAGE", "GenerateMap");
            // The map height leaves room for the page chrome. A device reporting the model "iPhone
            // X" loses 240 units and every other device loses 180. For example, a screen height of
            // 812 gives 572 on that model and 632 elsewhere.
            if (Device.RuntimePlatform == "iOS")
            {
                if (IDeviceShared.Model() == "iPhone X")
                {
                    customMap = new CustomMap
                    {
                        MapType = MapType.Street,
                        WidthRequest = App.ScreenWidth,
                        HeightRequest = App.ScreenHeight - 240,


                    };
                }
                else
                {
                    customMap = new CustomMap
                    {
                        MapType = MapType.Street,
                        WidthRequest = App.ScreenWidth,
                        HeightRequest = App.ScreenHeight - 180,


                    };
                }

            }
            else
            {
                customMap = new CustomMap
                {
                    MapType = MapType.Street,
                    WidthRequest = App.ScreenWidth,
                    HeightRequest = App.ScreenHeight - 180,


                };
            }
            // Every VisibleRegion change, from the user or from MoveToRegion, arrives here and
            // flows into CheckReloadOnMoveAsync.
            customMap.PropertyChanged += CustomMap_PropertyChanged;
            // The pin-click handler navigates and reads the map, so it is always queued on the
            // main thread.
            customMap.ClickedCustom += () =>
            {
                Device.BeginInvokeOnMainThread(CustomMap_ClickedCustom);
            };
            #endregion


            App.ForceLog("START LOADING PIN POINTS LAT:" + Settings.LastValidLatitude.ToString() + " LON:" + Settings.LastValidLongitude.ToString() + " RAD:" + App.myKMRadius.ToString(), "MAPPAGE", "GenerateMap");

            // While FirstRunMap is true, LoadPinForMap skips its small map loader, because the
            // full-page loader is already showing.
            FirstRunMap = true;
            Settings.UserSession.ClickCenterMode = false;
            App.ForceLog("START LOAD VIEW MAP", "MAPPAGE", "GenerateMap2");
            await LoadMapView(Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString(), App.myKMRadius);
            App.ForceLog("END LOAD VIEW MAP", "MAPPAGE", "GenerateMap2");

            APPMoveAction = true;
            // A latitude or longitude of exactly 0 counts as no fix. The map then shows a 10000 km
            // span around 0,0. Otherwise it shows the radius plus 1 km around the last fix, so a
            // radius of 5 gives a 6 km span.
            if (Settings.LastValidLatitude != 0 && Settings.LastValidLongitude != 0)
            {
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
    new Position(Settings.LastValidLatitude, Settings.LastValidLongitude), Distance.FromKilometers(App.myKMRadius + 1)));
            }
            else
            {
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
    new Position(0, 0), Distance.FromKilometers(10000)));
            }
            FirstRunMap = false;
            Settings.UserSession.ClickCenterMode = false;
            HideLoader();
            App.ForceLog("HIDELOADER MAP", "MAPPAGE", "GenerateMap2");
            SkipMapReloadOnTrigger = false;

            // A null flag means the user has not yet answered that consent question. If any one of
            // the three is null, the request popup opens.
            if (Settings.FlagLicenseRestriction == null || Settings.FlagPersonalDataProtection == null || Settings.FlagTermsOfUse == null)
            {
                App.ForceLog("SHOW FLAG REQUEST IN MAP", "MAPPAGE", "GenerateMap2");
                ShowFlagRequest();
            }

            App.LogTime("************1SAFE END INIZIALIZATION************");
        }
        /// <summary>
        /// Loads the supporting data one call after another. Nothing here catches errors, so a
        /// failure in one step skips every step after it.
        /// </summary>
        async Task LoadInfoAsync()
        {
            await LoadAlertCommunicationIcons();

            await LoadEvents();

            await LoadCategory();

            await LoadUserArea();

            await LoadUserModules();

            await LoadOnboardingSteps();
        }

        /// <summary>
        /// The links fetched by the view model are stored in App.MonitoringLinks.
        /// </summary>
        async Task LoadSafeNetLink()
        {
            App.MonitoringLinks = await new SafenetLinksViewModel()
            .GetSafenetLinks();
        }

        bool FirstRunMap = true;
        /// <summary>
        /// Fetches the points of interest inside the visible region, at a precision derived from
        /// its radius. It stores them in listPOI and then redraws all pins on the main thread.
        /// </summary>
        async Task LoadPOI(MapSpan regionVisible)
        {
            // 1 grado = 110.574 km.
            //1 grado = 111.320*cos(latitude) km
            double LATKm = 110.574 * regionVisible.LatitudeDegrees;
            // The span is halved into a half-height and half-width in kilometres, then turned back
            // into degree offsets around the centre to build the north, east, south and west
            // bounds sent to the POI query. Math.Cos takes radians, so the centre latitude is
            // converted from degrees before the cosine term is computed.
            double LONKm = 111.320 * System.Math.Cos(regionVisible.Center.Latitude * System.Math.PI / 180.0) * regionVisible.LongitudeDegrees;

            // Worked example: a span of 0.1 degrees of latitude gives 11.06 km, which halves to
            // 5.53 km. At a latitude of 45 degrees, cos is 0.7071, so 0.1 degrees of longitude
            // gives 7.87 km, which halves to 3.94 km.
            LATKm = LATKm / 2;
            LONKm = LONKm / 2;

            var LATN = regionVisible.Center.Latitude + System.Math.Abs(Utility.GetKMInLat(LATKm));
            var LONE = regionVisible.Center.Longitude + System.Math.Abs(Utility.GetKMInLon(regionVisible.Center.Latitude, LONKm));
            var LATS = regionVisible.Center.Latitude - System.Math.Abs(Utility.GetKMInLat(LATKm));
            var LONW = regionVisible.Center.Longitude - System.Math.Abs(Utility.GetKMInLon(regionVisible.Center.Latitude, LONKm));

            // Uses the same precision function as CheckReloadOnMoveAsync, so the level requested
            // here matches the value stored in CurrentPrecision.
            int PREC = Utility.GetPrecisionFromKM(regionVisible.Radius.Kilometers);

            listPOI = await ViewModel.GetPOIVisible(Convert.ToDecimal(LATN), Convert.ToDecimal(LONE), Convert.ToDecimal(LATS), Convert.ToDecimal(LONW), PREC);
            Device.BeginInvokeOnMainThread(() =>
            {
                // DrawPinOnMap redraws every pin type, not only the POIs, and passes the current
                // App.myKMRadius.
                DrawPinOnMap(App.myKMRadius);
            });

        }
        /// <summary>
        /// Carico le info relative all'utente certificato
        /// </summary>
        /// <returns></returns>
        async Task GetInfoCertifiedUser()
        {
            // Both values start at their defaults and are overwritten only by a successful parse.
            int ENABLE_COMMENT_EVENT_DESCRIPTION = 0;
            int MinimunStarCommentStar = 2;

            // The leading "0" makes an empty parameter parse as zero: "" becomes "0", which gives
            // 0, and "3" becomes "03", which gives 3. A non-numeric value fails TryParse, and the
            // default is restored.
            if (!int.TryParse(Convert.ToString("0" + Settings.GetParameterValue("ENABLE_COMMENT_EVENT_DESCRIPTION")), out ENABLE_COMMENT_EVENT_DESCRIPTION))
            {
                ENABLE_COMMENT_EVENT_DESCRIPTION = 0;
            }
            if (!int.TryParse(Convert.ToString("0" + Settings.GetParameterValue("ENABLE_COMMENT_MINIMUN_STARS")), out MinimunStarCommentStar))
            {
                MinimunStarCommentStar = 2;
            }
            // Nothing below runs unless the user has a certified role. Only then are the certified
            // user, the working state, the role image and the monitoring configs copied into App.
            var certifiedRole = await App.GetProfileCertifiedRole();
            #region verifico se il profilo certificato è presente in qualche evento
            if (certifiedRole != null) //recupero anche l'immagine ed il titolo
            {
                App.CertifiedUserRole = certifiedRole;
                App.CertifiedUser = await App.GetCertifiedUserMobile();
                if (App.CertifiedUser != null)
                {
                    App.IsWorking = App.CertifiedUser.IsWorking.GetValueOrDefault();
                    App.ProfileCertifiedRoleImage = App.CertifiedUser.CertifiedUserRoleImage;

                    App.MonitoringConfigsCertUser = await MonitoringViewModel.GetConfigForCertifiedUserGroup();
                    if (App.MonitoringConfigsCertUser.Any())
                    {
                        // If any monitoring config has no user typologies, the user is told once
                        // to define them. The persisted flag stops the popup from showing again on
                        // later launches, and its OK button opens the links page.
                        if (App.MonitoringConfigsCertUser.Any(x => !x.UserTypology.Any()) && !Settings.ViewAlertDefineTypologiesMonitoring)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessageBoxContentView.IsVisible = true;
                                MessageBoxContentView.Content = PopupView.ShowAlarmMonitoring(Language.GetStringByKey("MONITORING_CONFIG_TITLE_MSG_DEFINETYPOLOGIES"), Language.GetStringByKey("MONITORING_CONFIG_MSG_DEFINETYPOLOGIES"), "OK", (se, even) =>
                                {
                                    OpenDefineTipologiesPage();
                                }, Constants.Blue, Constants.White);
                            });
                            Settings.ViewAlertDefineTypologiesMonitoring = true;
                        }
                    }
                    // Users working in shifts get the shift prompt, shown on the main thread.
                    if (App.CertifiedUser.WithWorkShifts)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ShowIsWorkingShifts();
                        });
                    }

                    // Loads the other certified users' positions here, so their pins appear
                    // together with the certified profile.
                    await LoadOtherCityAngel();
                }
            }
            #endregion
        }

        /// <summary>
        /// Closes the typology popup before opening the links page, so the popup does not stay on
        /// top of it.
        /// </summary>
        private void OpenDefineTipologiesPage()
        {
            HideCustomAlert();
            App.DoSafeNetLinks();
        }

        /// <summary>
        /// Carico le posizioni degli altri utenti certificati
        /// </summary>
        /// <returns></returns>
        public async Task LoadOtherCityAngel()
        {
            // Does nothing for users who are not certified. Otherwise it fetches the positions
            // near the last fix, replaces the list and redraws all pins on the main thread.
            if (App.CertifiedUser != null)
            {
                listCertifiedUserPosition = await ViewModel.GetCertifiedUsersPositions(Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString());
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawPinOnMap(App.myKMRadius);
                });
            }
        }

        public async Task LoadAlertCommunicationIcons()
        {
            // The unread count is fetched in the background. The icon and the badge then update on
            // the main thread, because they are UI elements.
            App.UnreadedNotification = await NotificationViewModel.GetNotificationNumberNotView();
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateIconAlert();
                SetBadge();
            });
        }
        public async Task LoadEvents()
        {
            await ViewModel.GetAllEvents();
        }

        public async Task LoadCategory()
        {
            // Caches the categories together with the coordinates current at the time of the
            // request, as a single tuple in App.CategoriesGetAllMemory.
            double? latitude = Settings.LastValidLatitude;
            double? longitude = Settings.LastValidLongitude;
            var cat = await ViewModel.GetAlertCategories();
            App.CategoriesGetAllMemory = (latitude, longitude, cat);

        }
        public async Task LoadUserArea()
        {
            // Needs Settings.UserLoggedIn to be set, because its ID is read directly.
            App.UserAreas = await ViewModel.GetUserArea(Settings.UserLoggedIn.ID);
        }
        public async Task LoadUserModules()
        {
            // On iOS, each module the user bought with money, not with a voucher or with gaming
            // points, is checked against the store subscription. If the check fails, the module is
            // unsubscribed on the server through UnsubscribeWithCode_IOS.
            App.ActiveModules = await ViewModel.GetActiveModule();
            //Controllo su iOS se ho le variabili che dicono che funzioni sono stare acquistate tramite Apple ed è stata ripristinata la subscription
            if (Device.RuntimePlatform == Device.iOS)
            {
                foreach (AppModule module in App.ActiveModules)
                {
                    if (module.BuyedForUser && !module.BuyedWithVoucher)
                    {
                        // GetValueOrDefault treats a null gaming flag as false, so such modules
                        // still go through the subscription check.
                        if (!module.IsBuyedWithGaming.GetValueOrDefault())
                        {
                            InAppBillingHelper helper = new InAppBillingHelper();
                            if (module.Name == "CYBERBULLYING")//CYBER BULLYING
                            {
                                if (!await helper.Check_IOS_Subscription(AppModule.AppModuleIOSKey.Cyber.ToString()))
                                {
                                    await ViewModel.UnsubscribeWithCode_IOS(module.ID);
                                }
                            }
                            else if (module.Name == "SAFENET_PREMIUM")// SAFENET PREMIUM
                            {
                                if (!await helper.Check_IOS_Subscription(AppModule.AppModuleIOSKey.Cyber.ToString()))
                                {
                                    await ViewModel.UnsubscribeWithCode_IOS(module.ID);
                                }
                            }
                        }
                    }
                }
            }
        }
        public async Task LoadOnboardingSteps()
        {
            await ViewModel.GetOnboardingSteps();
            // The GENERAL onboarding runs once per install. ViewedOnboarding is set right after
            // the UI work is queued, and a view-content trace for the map page is then sent.
            if (App.OnBoardingSteps != null)
            {
                if (App.OnBoardingSteps.Any(x => x.FunctionalityKey == "GENERAL") && !Settings.ViewedOnboarding)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.DoGeneralOnBoarding();
                    });
                    Settings.ViewedOnboarding = true;
                    Dictionary<string, string> pageValue = new Dictionary<string, string>
                    {
                        {"content_name","MAP"}
                    };
                    FacebookUtility.TraceFacebookPage(App.FacebookTrace.VIEWCONTENT, pageValue);
                }
            }
        }
        /// <summary>
        /// Asks for a store rating once at least 20 whole days have passed since the first open.
        /// For example, a first open 25 days ago gives Days 25, which passes. iOS uses the native
        /// review request. Android shows the app's own prompt unless App.AlreadyRateApp is set.
        /// </summary>
        private async Task RateAppOnStore()
        {
            if (CrossStoreReview.IsSupported)
            {
                if (Device.RuntimePlatform == "iOS")
                {

                    if (Settings.FirstOpenDate != null)
                    {
                        var Distance = DateTime.Now - Settings.FirstOpenDate.Value;
                        if ((int)Distance.Days >= 20)
                        {
                            CrossStoreReview.Current.RequestReview();
                        }
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    if (Settings.FirstOpenDate != null)
                    {
                        var Distance = DateTime.Now - Settings.FirstOpenDate.Value;
                        if (!App.AlreadyRateApp && (int)Distance.Days >= 20)
                        {
                            ShowRateAppAndroid();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Routes a launch push by comparing its AlertType string with the names of the PushType
        /// enum. An ALERT push with an id, and any push of the listed types, go to LoadPushInfo.
        /// Every other type, REQUESTSERVICE included, only shows its message text and then clears
        /// Settings.LastPush.
        /// </summary>
        private async void CheckPushMessage(PushObject pObj)
        {
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("START CHECK PUSH MESSAGE", "MAPPAGE", "LoadMapPage");
            });
#pragma warning restore CS4014
            if (pObj != null)
            {
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    await App.ForceLog($"CHECK PUSH MESSAGE TYPE {pObj.AlertType}", "MAPPAGE", "LoadMapPage");
                });
#pragma warning restore CS4014
                if (pObj.AlertType == PushObject.PushType.ALERT.ToString())
                {
                    if (!string.IsNullOrEmpty(pObj.IDObject))
                    {
                        App.ForceLog("PUSH PRESENT IN PUSH OBJ: " + pObj.IDObject, "MAPPAGE", "CheckInputForMessage");
                        // LoadPushInfo receives the alert id here, which later becomes the
                        // selected pin.
                        await LoadPushInfo(pObj.IDObject);
                    }
                    //Se non presente non faccio nulla c'è il listener che gestirà il pin sulla mappa della ricezione di una nuova alert
                    App.ForceLog("END CHECK PUSH PRESENCE START LISTENER", "MAPPAGE", "CheckInputForMessage");
                }
                else if (pObj.AlertType == PushObject.PushType.MONITORING_ALL.ToString() ||
                    pObj.AlertType == PushObject.PushType.MONITORING_ERROR.ToString() ||
                    pObj.AlertType == PushObject.PushType.SAFENETLINK.ToString() ||
                    pObj.AlertType == PushObject.PushType.MONITORING_ALERT.ToString() ||
                    pObj.AlertType == PushObject.PushType.COMMUNICATION.ToString() ||
                    pObj.AlertType == PushObject.PushType.GAME.ToString() ||
                    pObj.AlertType == PushObject.PushType.NEWS.ToString() ||
                    pObj.AlertType == PushObject.PushType.WEBINAR.ToString()

                    )
                {
                    await LoadPushInfo(pObj.IDObject);
                }
                else
                if (!string.IsNullOrEmpty(pObj.Message))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowMessage(pObj.Message);
                    });
                    Settings.LastPush = null;
                }
            }
        }

        /// <summary>
        /// Handles a push target. If alertFromPush is already set, it is focused at once. Otherwise
        /// the type stored in Settings.LastPush decides between fetching and focusing an alert,
        /// showing a popup, or opening a page. At the end alertFromPush is cleared, LastPush is
        /// cleared unless it was a monitoring alert, and the badge is reset to zero.
        /// </summary>
        public async Task LoadPushInfo(string AlertID)
        {
            // Becomes true only for MONITORING_ALERT pushes, which therefore stay in
            // Settings.LastPush after this method returns.
            bool skipResestPush = false;
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("START LOAD PUSH INFO", "MAPPAGE", "LoadPushInfo");
            });
#pragma warning restore CS4014
            SkipMapReloadOnTrigger = true;
            double LATdbl;
            double LONdbl;
            if (alertFromPush != null)
            {
                //Sposto il punto alle coordinate x mettere il pin
                LATdbl = Utility.ConvertStringToDouble(alertFromPush.Latitude.ToString());
                LONdbl = Utility.ConvertStringToDouble(alertFromPush.Longitude.ToString());
                Device.BeginInvokeOnMainThread(async () =>
                {
                    APPMoveAction = true;
                    // App.myKMRadius / 4 is an integer division, so a radius of 10 gives 2 km and
                    // a radius of 3 gives 0 km before FromKilometers is applied.
                    customMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(LATdbl, LONdbl), Distance.FromKilometers(App.myKMRadius / 4)));
                    await LoadPinForMap(LATdbl.ToString(), LONdbl.ToString(), App.myKMRadius, AlertID);


                    // Selecting the pin and then calling the click handler opens the alert page as
                    // if the user had tapped the pin.
                    customMap.SelectedIDPin = AlertID;
                    isDetailExpanded = false;
                    // This lambda runs later on the main thread. The coordinates were copied into
                    // locals first, so clearing alertFromPush at the end of LoadPushInfo cannot
                    // change which position is focused.
                    alertFromPush = null;
                    Settings.LastPush = null;
                    CustomMap_ClickedCustom();
                });
            }
            else
            {
                #region SE E' UN ALERT PREDEFINITO
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.ALERT)
                {
                    using (RestService service = new RestService())
                    {
                        // Fetches the alert named by the stored push. An error response or an
                        // empty payload leaves alertFromPush null, and nothing is shown.
                        var alert = await service.GetAlertByID(Settings.LastPush?.IDObject);
                        if (!alert.Error && alert.DataObject != null)
                        {

                            alertFromPush = alert.DataObject;
                            if (alertFromPush != null)
                            {
                                #region COUNT ALL COMMENT
                                try
                                {
                                    // The comment count is optional. If that call fails, the
                                    // exception is swallowed and nComment keeps its earlier value.
                                    var ncomment = await service.CountReportFromAlertIdOnlyAPP(Settings.LastPush?.IDObject);
                                    alertFromPush.nComment = ncomment.DataObject;
                                }
                                catch
                                {
                                }
                                #endregion
                                try
                                {
                                    // If either coordinate fails to convert, the catch block below
                                    // drops the push, so the pin is never focused.
                                    LATdbl = Utility.ConvertStringToDouble(alertFromPush.Latitude.ToString());
                                    LONdbl = Utility.ConvertStringToDouble(alertFromPush.Longitude.ToString());

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        APPMoveAction = true;
                                        customMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(LATdbl, LONdbl), Distance.FromKilometers(App.myKMRadius / 4)));
                                        await LoadPinForMap(LATdbl.ToString(), LONdbl.ToString(), App.myKMRadius, AlertID);

                                        customMap.SelectedIDPin = AlertID;
                                        isDetailExpanded = false;
                                        alertFromPush = null;
                                        Settings.LastPush = null;
                                        CustomMap_ClickedCustom();

                                    });
                                }
                                catch
                                {
                                    alertFromPush = null;
                                    Settings.LastPush = null;
                                }
                            }

                        }
                    }
                }
                #endregion

                #region SE E' UN MONITORING
                if (Settings.LastPush != null)
                {
                    if (Settings.LastPush.Type() == PushObject.PushType.MONITORING_ALL || Settings.LastPush.Type() == PushObject.PushType.MONITORING_ERROR)
                    {
                        // The push is cloned before queueing, because Settings.LastPush is set to
                        // null at the end of this method, possibly before the main-thread lambda
                        // runs.
                        PushObject pushtoShow = (PushObject)Settings.LastPush.Clone();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MonitoringViewModel.ManageNotification(pushtoShow);

                        });
                    }


                }
                #endregion
                #region SE E' UN MONITORING ALERT
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.MONITORING_ALERT)
                {
                    skipResestPush = true;
                }
                #endregion
                #region SE E' cloud per safe net link
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.SAFENETLINK)
                {
                    // The push id must parse as a GUID. Any other value is ignored, and no request
                    // popup appears.
                    if (Guid.TryParse(Settings.LastPush.IDObject, out Guid idPushLink))
                    {
                        PushObject pushtoShow = (PushObject)Settings.LastPush.Clone();
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Show1SAFENETLINKRequest(idPushLink, pushtoShow.Message ?? "");
                        });
                    }
                }
                #endregion

                #region SE E' EVENTO DI GAME
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.GAME)
                {
                    // The clone keeps the message available to the main-thread popup after
                    // Settings.LastPush is cleared below.
                    PushObject pushtoShow = (PushObject)Settings.LastPush.Clone();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ShowPopupGetSomePoints(pushtoShow.Message ?? "");
                    });

                }

                #endregion

                #region SE E' EVENTO SAFENET SERVICES
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.REQUESTSERVICE)
                {
                    // A request-service push opens the request page as a modal, but only when its
                    // id is a GUID.
                    if (Guid.TryParse(Settings.LastPush.IDObject, out Guid idPushLink))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushModalAsync(new ViewRequestServicePage(idPushLink));
                        });
                    }
                }

                #endregion
                #region SE E' EVENTO WEBINAR
                if (Settings.LastPush != null && Settings.LastPush.Type() == PushObject.PushType.WEBINAR)
                {
                    if (Guid.TryParse(Settings.LastPush.IDObject, out Guid uidWebinar))
                    {
                        // Loads the webinar named by the GUID on the main thread. An id that is
                        // not a GUID is ignored.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await NotificationHelper.GetWebinarByUID(uidWebinar.ToString());
                        });
                    }
                }

                #endregion

                #region SE E' Communication di tipo News
                if (Settings.LastPush != null && (Settings.LastPush.Type() == PushObject.PushType.COMMUNICATION || Settings.LastPush.Type() == PushObject.PushType.NEWS))
                {
                    // COMMUNICATION and NEWS pushes share this path. Their id must be a GUID
                    // before the notification is loaded.
                    if (Guid.TryParse(Settings.LastPush.IDObject, out Guid idPushLink))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await NotificationHelper.GetNotificationByIdPush(idPushLink.ToString());

                        });
                    }
                }
                #endregion

            }
            // This clears the field whichever branch ran, so a later call takes the
            // Settings.LastPush path unless alertFromPush is set again.
            alertFromPush = null;
            if (!skipResestPush)
            {
                Settings.LastPush = null;
            }

            // After a push has been handled, the app badge count goes back to zero.
            Settings.BadgeNumber = 0;
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("END LOAD PUSH INFO", "MAPPAGE", "LoadPushInfo");
            });
#pragma warning restore CS4014
        }


        /// <summary>
        /// Resolves the platform location manager and attaches Service_LocationUpdated. Removing
        /// the handler before adding it keeps a single subscription on that manager, however often
        /// the method is called.
        /// </summary>
        void StartStopTrackingOpendedApp(bool startTracking)
        {
            App.ServiceLocation = DependencyService.Get<ILocationManager>();
            App.ServiceLocation.LocationUpdated -= Service_LocationUpdated;
            App.ServiceLocation.LocationUpdated += Service_LocationUpdated;
            App.ServiceLocation.StartStopTracking(true);
        }
        /// <summary>
        /// Handles each GPS fix and ignores any that arrive while one is still in progress. A valid
        /// fix updates the stored position, the own-position pin, the address, the monitoring
        /// configs, the zone services and the monitored-area banner. Any exception is swallowed,
        /// and the guard flag is always reset.
        /// </summary>
        async void Service_LocationUpdated(object sender, LocationResult e)
        {
            if (LocationUpdateInProgress)
            {
                return;
            }

            try
            {
                LocationUpdateInProgress = true;




                if (e != null)
                {

#pragma warning disable CS4014
                    Task.Run(async () =>
                    {
                        await App.ForceLog(" (IMPORTANT) GETTED NEW POSITION Latitudine: " + e.Latitude.ToString() + " Longitudine: " + e.Longitude.ToString(), "MAPPAGE", "Service_LocationUpdated");

                    });
#pragma warning restore CS4014

                    // A latitude of exactly 0 counts as an invalid fix and is skipped completely,
                    // including the position update.
                    if (e.Latitude != 0)
                    {
#pragma warning disable CS4014
                        Task.Run(async () =>
                        {
                            await App.ForceLog(" START ON LOCATION CHANGED ACTIONS", "MAPPAGE", "Service_LocationUpdated");

                        });
#pragma warning restore CS4014

                        Settings.LastValidLatitude = e.Latitude;
                        Settings.LastValidLongitude = e.Longitude;
#pragma warning disable CS4014
                        Task.Run(async () =>
                        {
                            await App.ForceLog("UPDATE CURRENT POSITION", "MAPPAGE", "Service_LocationUpdated");

                        });
#pragma warning restore CS4014
                        // Clearing this flag stops the 10-second watchdog in GenerateMap from
                        // showing the no-position label.
                        App.NoPositionRetrieved = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Moves only the own-position pin. The method is not awaited, so the
                            // address lookup below starts straight away.
                            ReplaceCustomPinCurrentPositionAsync();
                        });
                        // setUserPosition is true, so the address helper also records the new user
                        // position.
                        await GetAddressInsert(false, true);

                        await CheckMonitorginStatus();
                        //Carico la lista dei servizi disponibili
                        await ViewModel.GetGroupServiceAvailble().ContinueWith(x =>
                        {
                            if (x.Result != null)
                            {
                                ViewModel.GroupServiceList = new ObservableCollection<AppGroupService>(x.Result.ServiceAvailable.ToList());
                                App.GroupModule = x.Result.ActiveModulesInZone;
                                FunctionPanelView.ReloadFunctionInApp();
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ViewLayoutGroupService(ViewModel.GroupServiceList.Any());
                                    App.IdsGroupMonitoringArea = x.Result.IdsGroupMonitoring;
                                    if (!String.IsNullOrEmpty(x.Result.MonitoredInfo))//Monitored area
                                    {
                                        // Any earlier banner is hidden before a new one is shown,
                                        // so only one monitored-area banner is ever displayed.
                                        HideMonitoredArea();
                                        ShowMonitoredArea(Language.GetStringByKey("MEX_Monitored2"), x.Result.MonitoredInfo, x.Result.MonitoredAdditionalText, x.Result.MonitoredLink);
                                    }
                                    else
                                    {
                                        HideMonitoredArea();
                                    }
                                });
                            }
                        });
#pragma warning disable CS4014
                        Task.Run(async () =>
                        {
                            await App.ForceLog(" END ON LOCATION CHANGED ACTIONS", "MAPPAGE", "Service_LocationUpdated");

                        });
#pragma warning restore CS4014

                    }
                }
                return;
            }
            catch (Exception)
            {

                return;
            }
            finally
            {
                LocationUpdateInProgress = false;
            }
        }
        /// <summary>
        /// Replaces App.MonitoringConfigs and reloads the function panel only when the result has
        /// at least one config. An empty or null result keeps the previous configs.
        /// </summary>
        async Task CheckMonitorginStatus()
        {
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("CHECK MONITORING ENABLE", "MAPPAGE", "CheckMonitorginStatus");
            });
#pragma warning restore CS4014
            MonitoringServiceResponse.ServiceRequest_GetEnabledMonitoring con = await MonitoringViewModel.GetEnabledMonitoring(Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString());
            if (con != null && con.Configs != null && con.Configs.Any())
            {
                App.MonitoringConfigs = con.Configs;
                FunctionPanelView.ReloadFunctionInApp();

            }
        }

        /// <summary>
        /// Redraws the map from the current data. It adds or updates the own-position pin, then the
        /// user areas, the other certified users, the POIs and the alerts. All except the first are
        /// collected in PinsToAdd, and every other custom pin is then removed. Finally it
        /// re-centres unless the user has panned.
        /// </summary>
        private void DrawPinOnMap(int KM)
        {

            List<CustomPin> PinsToAdd = new List<CustomPin>();
            CustomPin pin;
            string ImagePin;
            #region POSIZIONE DELL'UTENTE CORRENTE
            // The own-position pin is left out of PinsToAdd, but the removal step below skips it
            // by id, so it is never removed.
            if (!App.NoPositionRetrieved)
            {
                pin = new CustomPin();
                ImagePin = Settings.GetParameterValue("APP_IMAGE_MYPOS");
                pin = new CustomPin
                {
                    Pin = new Pin
                    {
                        Id = Constants.ID_MYPOS,
                        Type = PinType.Place,
                        Position = new Position(Settings.LastValidLatitude, Settings.LastValidLongitude),
                        Label = Language.GetStringByKey("MAP_YourPositionTitle") ?? "",
                        Address = Language.GetStringByKey("MAP_YourPosition") ?? ""
                    },
                    Id = Constants.ID_MYPOS.ToString() ?? "",
                    b64PinImage = ImagePin,
                    pinReliability = "0"
                };
                customMap.AddOrUpdateCustomPin(pin);
            }

            #endregion

            #region AREE UTENTE
            if (App.UserAreas != null)
            {
                string ImagePinUserArea = Settings.GetParameterValue("APP_IMAGE_MYPLACE");
                foreach (UserArea Area in App.UserAreas)
                {
                    if (Area != null)
                    {
                        // Areas whose ID is the empty GUID are skipped, so no pin is drawn for
                        // them.
                        if (Area.ID != Guid.Empty.ToString())
                        {
                            pin = new CustomPin
                            {
                                Pin = new Pin
                                {
                                    Id = Constants.ID_MYPLACE + Area.ID.ToString(),
                                    Type = PinType.Place,
                                    Position = new Position(Area.Latitude, Area.Longitude),
                                    Label = Language.GetStringByKey("MAP_YourArea"),
                                    Address = Area.Area
                                },
                                Id = Constants.ID_MYPLACE + Area.ID.ToString(),
                                b64PinImage = ImagePinUserArea,
                                pinReliability = "0"
                            };
                            customMap.AddOrUpdateCustomPin(pin);
                            PinsToAdd.Add(pin);
                        }

                    }
                }
            }
            #endregion

            #region altre città
            if (listCertifiedUserPosition != null)
            {
                string ImagePinOhterCertifiedUsers = Settings.GetParameterValue("APP_IMAGE_OTHERCERTIFIED_USER");
                // Other certified users are drawn only when APP_IMAGE_OTHERCERTIFIED_USER has a
                // value.
                if (listCertifiedUserPosition.Any() && !string.IsNullOrEmpty(ImagePinOhterCertifiedUsers))
                {
                    foreach (CertifiedUserPosition Area in listCertifiedUserPosition)
                    {
                        double LATdbl;

                        double LONdbl;
                        //Sposto il punto alle coordinate x mettere il pin
                        LATdbl = Utility.ConvertStringToDouble(Area.Latitude);
                        LONdbl = Utility.ConvertStringToDouble(Area.Longitude);

                        pin = new CustomPin
                        {
                            Pin = new Pin
                            {
                                Id = Constants.ID_CERTIFIEDPOSITION + "||" + Area.IdUser.ToString(),
                                Type = PinType.Place,
                                Position = new Position(LATdbl, LONdbl),
                                Label = Area.Username ?? "",
                                Address = Area.Username ?? ""
                            },
                            Id = Constants.ID_CERTIFIEDPOSITION + "||" + Area.IdUser.ToString(),
                            b64PinImage = ImagePinOhterCertifiedUsers,
                            pinReliability = "0"
                        };
                        customMap.AddOrUpdateCustomPin(pin);
                        PinsToAdd.Add(pin);

                    }
                }
            }
            #endregion
            #region POI
            if (listPOI != null && listPOI.Any())
            {
                foreach (POIMap popoint in listPOI)
                {

                    double CoordinatesLat;
                    double CoordinatesLon;
                    CoordinatesLat = Convert.ToDouble(popoint.Latitude);
                    CoordinatesLon = Convert.ToDouble(popoint.Longitude);
                    pin = new CustomPin
                    {
                        Pin = new Pin
                        {
                            Id = Constants.ID_POI + "||" + popoint.ID.ToString(),
                            Type = PinType.Place,
                            Position = new Position(CoordinatesLat, CoordinatesLon),
                            Label = popoint.NameTypology ?? "",
                            Address = popoint.NameTypology ?? ""
                        },
                        Id = Constants.ID_POI + "||" + popoint.ID.ToString(),
                        b64PinImage = popoint.ImageBase64,
                        pinReliability = "0"
                    };
                    customMap.AddOrUpdateCustomPin(pin);
                    PinsToAdd.Add(pin);
                }
            }
            #endregion

            #region CUSTOM ALERT
            if (listAlert != null)
            {               
                foreach (Crowd.Alerting.Models.Alert alItem in listAlert)
                {
                    // Each alert has its own try block, so one bad record is skipped while the
                    // rest are still drawn. For example, no category description in the current
                    // language leaves cat null, and cat.Title then throws.
                    try
                    {
                        var lat = alItem.Latitude;
                        var lon = alItem.Longitude;
                        string ImagePinAlert = "";
                        string KMMAX = Settings.GetParameterValue("APP_KM_POINT_SMALL");
                        if (KM > int.Parse(KMMAX))
                        {
                            ImagePinAlert = alItem.PinImage64String_ImagePinPointSmall;
                        }
                        else
                        {
                            ImagePinAlert = alItem.PinImage64String_ImagePinPoint;
                        }

                        ImagePinAlert = alItem.PinImage64String_ImagePinPoint;

                        // The label is the category title in the user's language, followed by " -
                        // " and the subcategory title when one exists.
                        var cat = alItem.CategoryDescription.Where(x => x.LanguageDescription == Settings.LanguageDesc).FirstOrDefault();
                        var subcat = alItem.SubCategoryDescription != null ? alItem.SubCategoryDescription.Where(x => x.LanguageDescription == Settings.LanguageDesc).FirstOrDefault() : null;

                        string categorySubcategory = cat.Title;
                        if (subcat != null)
                        {
                            categorySubcategory += " - " + subcat.Title;
                        }

                        categorySubcategory = Language.GetStringWithoutCharByString(categorySubcategory);

                        #region NoAddress
                        string Address = alItem.Address ?? "";
                        // Long addresses are cut to fit the pin. A 30-character address keeps its
                        // first 24 characters plus " ...". One of 24 characters or fewer is kept
                        // as it is.
                        if (Address.Length >= 25)
                        {
                            Address = Address.Substring(0, 24) + " ...";
                        }
                        #endregion
                        pin = new CustomPin
                        {
                            Pin = new Pin
                            {
                                Id = alItem.ID,
                                Type = PinType.Place,
                                Position = new Position(Convert.ToDouble(alItem.Latitude), Convert.ToDouble(alItem.Longitude)),
                                Label = categorySubcategory,
                                Address = Address
                            },
                            Id = alItem.ID,
                            b64PinImage = ImagePinAlert,
                            pinReliability = alItem.Reliability.ToString(),

                        };

                        // On iOS, active alerts are marked with PinType.SavedPin, and every other
                        // pin stays PinType.Place.
                        if (alItem.State == "ACTIVE" && Device.RuntimePlatform == "iOS")
                        {
                            pin.Pin.Type = PinType.SavedPin;
                        }
                        customMap.AddOrUpdateCustomPin(pin);
                        PinsToAdd.Add(pin);

                    }
                    catch (Exception)
                    {

                    }


                }
            }
            #endregion
            #region Rimuovo i Pin presenti sulla mappa che non sono nella lista appena caricata
            // Pin ids are compared as strings. Every custom pin except the own-position pin that
            // was not drawn in this pass is removed, so the map matches the freshly loaded lists.
            foreach (CustomPin pinInMap in (from Pin pin2 in customMap.Pins.Where(x => x.BindingContext is CustomPin).Where(x => ((CustomPin)x.BindingContext).Id != Constants.ID_MYPOS.ToString()) select pin2.BindingContext as CustomPin).ToList())
            {
                if (!PinsToAdd.Any(x => x.Pin.Id.ToString()  == pinInMap.Pin.Id.ToString()))
                {
                    customMap.RemoveCustomPin(pinInMap);
                }
            }
            #endregion
            // Re-centres on the last fix only while the user has not panned away.
            if (!UserMovedMap)
            {
                MoveToRegionCurrentPosition();
            }



        }
        /// <summary>
        /// Centres on the last fix at the current radius. Without a fix, meaning a latitude or
        /// longitude of 0, it shows a 10000 km view around 0,0.
        /// </summary>
        private void MoveToRegionCurrentPosition()
        {
            if (Settings.LastValidLatitude != 0 && Settings.LastValidLongitude != 0)
            {
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(Settings.LastValidLatitude, Settings.LastValidLongitude),
                Distance.FromKilometers(App.myKMRadius)));
            }
            else
            {
                customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                new Position(0, 0), Distance.FromKilometers(10000)));
            }
        }

        /// <summary>
        /// Reloads the alerts around a centre and redraws all pins. Any exception hides the loader
        /// and is swallowed. SkipMapReloadOnTrigger is lowered on both the success path and the
        /// failure path.
        /// </summary>
        public async Task LoadPinForMap(string LAT, string LON, int KM, string IDMyAlert = "")
        {
            lastMoveRegion = DateTime.Now;
            try
            {
                SkipMapReloadOnTrigger = true;
                if (!FirstRunMap)
                {
                    ShowLoaderMap();
                }


                double LATdbl = Utility.ConvertStringToDouble(LAT);
                double LONdbl = Utility.ConvertStringToDouble(LON);



                // The radius is doubled to leave a margin around the view, and 0 is first raised
                // to 1. A radius of 5 becomes 10 and a radius of 0 becomes 2. The doubled value is
                // also passed to DrawPinOnMap.
                KM = (KM == 0 ? 1 : KM) * 2;//forzo un buffer per sicurezza

                //aggiorno le aree utente se non fossero prese
                if (App.UserAreas == null || !App.UserAreas.Any())
                {
                    App.UserAreas = await ViewModel.GetUserArea(Settings.UserLoggedIn.ID);
                }

                listAlert = await ViewModel.GetAlertNearToMeINMAP(Settings.UserLoggedIn.ID, LAT, LON, KM, IDMyAlert);

                DrawPinOnMap(KM);
                HideLoaderMap();
                App.ForceLog("END LOAD PIN FOR MAP", "MAPPAGE", "LoadPinForMap");

            }
            catch (Exception)
            {
                HideLoaderMap();
            }
            SkipMapReloadOnTrigger = false;
        }

       


        /// <summary>
        /// Updates only the own-position pin, with no full redraw, and then re-centres unless the
        /// user has panned. A latitude of 0 is treated as no fix, and nothing is done.
        /// </summary>
        async Task ReplaceCustomPinCurrentPositionAsync()
        {
            if (Settings.LastValidLatitude != 0)
            {
                CustomPin pin = new CustomPin();
                string ImagePin = Settings.GetParameterValue("APP_IMAGE_MYPOS");
                pin = new CustomPin
                {
                    Pin = new Pin
                    {
                        Id = Constants.ID_MYPOS,
                        Type = PinType.Place,
                        Position = new Position(Settings.LastValidLatitude, Settings.LastValidLongitude),
                        Label = Language.GetStringByKey("MAP_YourPositionTitle") ?? "",
                        Address = Language.GetStringByKey("MAP_YourPosition") ?? ""
                    },
                    Id = Constants.ID_MYPOS.ToString() ?? "",
                    b64PinImage = ImagePin,
                    pinReliability = "0"
                };
                customMap.AddOrUpdateCustomPin(pin);
                if (!UserMovedMap)
                {
                    MoveToRegionCurrentPosition();
                }
            }
        }

        /// <summary>
        /// Queues the first pin load on the main thread without waiting for it. It then places
        /// customMap in a new vertical StackLayout and sets that layout as the page content, so the
        /// map appears while the pins are still loading.
        /// </summary>
        private async Task LoadMapView(string LAT, string LON, int KM)
        {
#pragma warning disable CS4014
            Task.Run(() =>
            {


                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadPinForMap(LAT, LON, KM);
                });
            });
#pragma warning restore CS4014

            ShowSearchToolbar(false, null);

            layout = new StackLayout();
            layout.Margin = new Thickness(0, 0, 0, 0);
            layout.Orientation = StackOrientation.Vertical;
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Spacing = 0;

            layout.Children.Add(customMap);
            App.ForceLog("CREATE GRID BUTTON", "MAPPAGE", "LoadMapPoints");
            App.ForceLog("ADD GRID BUTTON TO LAYOUT", "MAPPAGE", "LoadMapPoints");


            MainContentView.Content = layout;




        }
        /// <summary>
        /// Set by CheckReloadOnMoveAsync when the visible centre is more than 0.0001 degrees from
        /// the last fix. The centre button clears it.
        /// </summary>
        bool UserMovedMap = false;
        private async void CustomMap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Upper-casing the name makes the match ignore case. No other property change triggers
            // a reload.
            if (e.PropertyName.ToUpper() == "VISIBLEREGION")
            {
                await CheckReloadOnMoveAsync();
            }
        }


        /// <summary>
        /// Centres the map on the last fix. ClickCenterMode stops a second press from running while
        /// a first one is still being handled. With recalculatePoints false, the method only clears
        /// UserMovedMap. The move it makes fires VisibleRegion, and that reloads the data through
        /// CheckReloadOnMoveAsync.
        /// </summary>
        public async void BtnCenter_Clicked(bool recalculatePoints)
        {
            UserMovedMap = false;
            if (!Settings.UserSession.ClickCenterMode)
            {
                SkipMapReloadOnTrigger = true;
                if (App.NoPositionRetrieved & recalculatePoints)
                {
                    if (Settings.NoPositionRetrievedGoCountry)
                    {
                        ShowMessage(Language.GetStringWithCharByString("MEX_NoPositionRetrieved"));
                    }
                    ShowGenericNoPosition(Language.GetStringWithCharByString("MEX_NoPositionRetrievedLabel"));
                }
                if (recalculatePoints)
                {
                    Settings.UserSession.ClickCenterMode = true;
                    APPMoveAction = true;
                    if (Settings.LastValidLatitude != 0 && Settings.LastValidLongitude != 0)
                    {
                        customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                        new Position(Settings.LastValidLatitude, Settings.LastValidLongitude),
                        Distance.FromKilometers(App.myKMRadius)));
                    }
                    else
                    {
                        customMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                        new Position(0, 0), Distance.FromKilometers(10000)));
                    }
                }
                Settings.UserSession.ClickCenterMode = false;
                SkipMapReloadOnTrigger = false;
            }
        }
        /// <summary>
        /// Handles a tap on the selected pin. Special pins do nothing: empty, centre, area, own
        /// position and search. A certified-user id opens that user's details. A POI id opens its
        /// details, or zooms in when it stands for several points. Any other id opens the alert
        /// page.
        /// </summary>
        public async void CustomMap_ClickedCustom()
        {
            App.PinForAbsolute = customMap.SelectedIDPin;
#pragma warning disable CS4014
            Task.Run(async () =>
            {
                await App.ForceLog("CLICK ALERT (CustomMap_ClickedCustom) AlreadyTappedMapPinPage: " + App.AlreadyTappedMapPinPage.ToString(), "MAPPAGE", "CLICK ON PIN");

            });
#pragma warning restore CS4014
            // An empty GUID string means that no pin is selected.
            if (App.PinForAbsolute == (Guid.Empty.ToString() ?? "")) return;

            if (App.PinForAbsolute == (Constants.ID_MYCENTER.ToString() ?? ""))
            {
                return;
            }

            if (App.PinForAbsolute == (Constants.ID_MYPLACE.ToString() ?? ""))
            {

                return;
            }

            // User-area pin ids are ID_MYPLACE followed by the area id, so a prefix match is
            // needed to catch all of them.
            if (App.PinForAbsolute.StartsWith(Constants.ID_MYPLACE.ToString() ?? "", StringComparison.Ordinal))
            {
                return;
            }

            if (App.PinForAbsolute == (Constants.ID_MYPOS.ToString() ?? ""))
            {

                return;
            }

            if (App.PinForAbsolute == (Constants.ID_MYSEARCH.ToString() ?? ""))
            {

                return;
            }



            // Once the alert page has been opened, later taps return here until
            // App.AlreadyTappedMapPinPage is cleared.
            if (App.AlreadyTappedMapPinPage)
                return;


            if (!String.IsNullOrEmpty(App.PinForAbsolute) && App.PinForAbsolute.Contains("||"))
            {
                var pinSplitted = App.PinForAbsolute.Split(new string[] { "||" }, StringSplitOptions.None);
                if (pinSplitted.Length > 1)
                {
                    if (pinSplitted[0] == (Constants.ID_CERTIFIEDPOSITION.ToString() ?? ""))
                    {
                        if (listCertifiedUserPosition.Any(x => x.IdUser.ToString() == pinSplitted[1]))
                        {
                            ShowCertifiedUserDetails(listCertifiedUserPosition.FirstOrDefault(x => x.IdUser.ToString() == pinSplitted[1]));
                        }
                    }
                    else if (pinSplitted[0] == (Constants.ID_POI.ToString() ?? "") && listPOI.Any(x => x.ID.ToString() == pinSplitted[1]))
                    {
                        var paPOI = listPOI.FirstOrDefault(x => x.ID.ToString() == pinSplitted[1]);
                        // A POI with a quantity above 1 stands for a group. Tapping it zooms to
                        // 40% of the current radius, for example from 10 km to 4 km, instead of
                        // opening details.
                        if (paPOI != null && paPOI.Quantity > 1)
                        {
                            //faccio lo zoom
                            customMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(Convert.ToDouble(paPOI.Latitude), Convert.ToDouble(paPOI.Longitude)), Distance.FromKilometers(customMap.VisibleRegion.Radius.Kilometers - (0.6 * customMap.VisibleRegion.Radius.Kilometers))));
                        }
                        else
                        {
                            // paPOI cannot be null here, because the Any check above has already
                            // matched its id.
                            ShowPOIDetails(paPOI);
                        }
                    }
                }
            }
            else
            {
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    await App.ForceLog("CHECK OPEN ALERT", "MAPPAGE", "CLICK ON PIN");

                });
#pragma warning restore CS4014
                App.AlreadyTappedMapPinPage = true;

                await Navigation.PushModalAsync(new AlertPage());
#pragma warning disable CS4014
                Task.Run(async () =>
                {
                    await App.ForceLog("OPEN ALERT", "MAPPAGE", "CLICK ON PIN");

                });
#pragma warning restore CS4014
            }

        }


        /// <summary>
        /// Timer-driven refresh that does nothing while the app is in the background. It reloads
        /// the certified users' positions, then queues an alert reload on the main thread around
        /// the last loaded centre and radius.
        /// </summary>
        public async Task ReloadTimerMap()
        {
            Console.WriteLine("°°°°°°°°°°°°°°°°ReloadTimerMap °°°°°°°°°°°°°°°°");
            if (App.IsFourground)
            {

                Console.WriteLine("°°°°°°°°°°°°°°°°CHECK USER CERTIFIED°°°°°°°°°°°°°°°°");
                if (App.CertifiedUser != null)
                {
                    Console.WriteLine("°°°°°°°°°°°°°°°°LOAD CITY ANGELS°°°°°°°°°°°°°°°°");
                    await LoadOtherCityAngel();

                }
                Console.WriteLine("°°°°°°°°°°°°°°°°LOAD PIN POINT ALERT°°°°°°°°°°°°°°°°");
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadPinForMap(App.LastLATCenterPoint.ToString() ?? "", App.LastLONCenterPoint.ToString() ?? "", App.myKMRadius, string.Empty);
                });




            }
        }

        /// <summary>
        /// Runs on every change to the visible region. It updates UserMovedMap and the radius, and
        /// reloads the POIs when the precision level changes. It reloads the alerts when the user
        /// zooms out to twice the radius or more, or pans farther than the radius from the last
        /// loaded centre.
        /// </summary>
        public async Task CheckReloadOnMoveAsync()
        {

            if (customMap.VisibleRegion != null)
            {
                if (Math.Abs(Settings.LastValidLatitude - customMap.VisibleRegion.Center.Latitude) > 0.0001 || Math.Abs(Settings.LastValidLongitude - customMap.VisibleRegion.Center.Longitude) > 0.0001)
                {
                    UserMovedMap = true;
                }
                else
                {
                    UserMovedMap = false;
                }
                bool recalcAreas = false;
                // The radius is compared before it is updated below. For example, zooming out to
                // 20 km from a radius of 10 forces a reload.
                if (customMap.VisibleRegion.Radius.Kilometers >= App.myKMRadius * 2)
                {
                    recalcAreas = true;
                }

                // Rounds the visible radius: 7.6 km becomes 8. A result of 0 becomes 1. A value of
                // 5000 or more keeps the previous radius, so a world-wide view never becomes the
                // load radius.
                var newKMRadius = Convert.ToInt32(customMap.VisibleRegion.Radius.Kilometers);
                if (newKMRadius == 0)
                {
                    App.myKMRadius = 1;
                }
                else if (newKMRadius < 5000)
                {
                    App.myKMRadius = newKMRadius;
                }

                #region trigger distance
                // Distance from the last loaded centre to the new centre. With a radius of 8, a
                // pan of 10 km gives 10 > 8 and triggers a reload.
                double dkmins = Utility.DistanceBetweenPlacesKM(App.LastLATCenterPoint, App.LastLONCenterPoint, customMap.VisibleRegion.Center.Latitude, customMap.VisibleRegion.Center.Longitude);
                Console.WriteLine("çççççççççççççççççççççççççççççççç VALUTO AREA çççççççççççççççççççççççççççççççç");
                if (dkmins > (double)App.myKMRadius)
                {
                    Console.WriteLine("ççççççççççççççççççççç LOAD NEW POINT ALERT ççççççççççççççççççççççççç");
                    recalcAreas = true;

                }
                #endregion
                #region trigger Precision POI
                int precision = Utility.GetPrecisionFromKM(customMap.VisibleRegion.Radius.Kilometers);
                // The POIs reload on a new precision level or on the same distance trigger. The
                // load is not awaited, so the alert reload below is not delayed.
                if ((CurrentPrecision != precision) || dkmins > (double)App.myKMRadius)
                {
                    CurrentPrecision = precision;
#pragma warning disable CS4014
                    Task.Run(() => LoadPOI(customMap.VisibleRegion));
#pragma warning restore CS4014
                }

                #endregion


                if (recalcAreas)
                {
                    Console.WriteLine("************* RICARICO AREA");

                    // The new centre is stored before the load, so the next distance check is
                    // measured from here.
                    App.LastLATCenterPoint = customMap.VisibleRegion.Center.Latitude;
                    App.LastLONCenterPoint = customMap.VisibleRegion.Center.Longitude;
                    await LoadPinForMap(App.LastLATCenterPoint.ToString() ?? "", App.LastLONCenterPoint.ToString() ?? "", App.myKMRadius);
                }

            }
        }

        /// <summary>
        /// Opens the zone menu with the preselected address when one exists. Otherwise it uses the
        /// current address, after warning the user when there is no fix. It then sets
        /// App.CloseAllMenu.
        /// </summary>
        public async void BtnNewZone_Clicked()
        {
            SkipMapReloadOnTrigger = true;
            if (string.IsNullOrEmpty(preselectedAddressForZone))
            {
                if (App.NoPositionRetrieved)
                {
                    if (Settings.NoPositionRetrievedGoCountry)
                    {
                        ShowMessage(Language.GetStringWithCharByString("MEX_NoPositionRetrieved"));
                    }
                    ShowGenericNoPosition(Language.GetStringWithCharByString("MEX_NoPositionRetrievedLabel"));
                }
                OpenMenuZone(await GetAddressInsert(true));
            }
            else
            {
                OpenMenuZone(preselectedAddressForZone);
            }
            SkipMapReloadOnTrigger = false;
            App.CloseAllMenu = true;
        }

        public async void BtnNewAlertMoveToMyPosition_Clicked()
        {
            // Alert creation is handed to App, and any resulting message is shown in the snack
            // bar.
            App.DoCreateAlert(message =>
            {
                ShowSnackBarAlert(message);
            });
        }

        /// <summary>
        /// Refreshes the user position through the GPS helper and returns the address from
        /// App.LASTAddressText. When onlyAddress is false, the address is prefixed with a label and
        /// the "§" separator. It also updates the no-position message and the last-GPS label.
        /// </summary>
        public async Task<string> GetAddressInsert(bool onlyAddress, bool setUserPosition = false)
        {
            string address;
            string addressOriginal;
            // Builds the stamp as day/month hour:minute:second, with each part padded to two
            // digits.
            string dtUpdate = DateTime.Now.Day.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Month.ToString().PadLeft(2, '0');
            dtUpdate += " " + DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Second.ToString().PadLeft(2, '0');

            // The address is read from App.LASTAddressText after this call returns.
            await GPSHelper.SetUserPositionOnPositionChange(new Plugin.Geolocator.Abstractions.Position(Settings.LastValidLatitude, Settings.LastValidLongitude), setUserPosition); //Aggiorno l'indirizzo dell'utente.


            address = App.LASTAddressText;
            addressOriginal = address;

            if (!onlyAddress)
            {
                address = Language.GetStringByKey("MAP_AddressUser") + "§" + address;
            }
            // The no-position message is shown or hidden only when lblCurrentAddress exists.
            if (lblCurrentAddress != null)
            {
                if (App.NoPositionRetrieved)
                {
                    ShowGenericNoPosition(Language.GetStringWithCharByString("MEX_NoPositionRetrievedLabel"));
                }
                else
                {
                    HideNoPositionMessage();
                }
            }
            if (lblAddressFromPin != null)
            {
                lblAddressFromPin.FormattedText = Language.GetStringByKey("MEX_LastGPSFound") + " " + dtUpdate;
                // An empty address replaces the last-GPS text with a not-found text that carries
                // the same timestamp.
                if (String.IsNullOrEmpty(addressOriginal))
                {

                    lblAddressFromPin.FormattedText = Language.GetStringByKey("MAP_AddressUserNOTFOUND") + " " + dtUpdate;
                }
            }
            return address;
        }

        #region UTILITY METHOD


        void LogTime(string log, DateTime dtStart)
        {
            var dtEnd = DateTime.Now;

            dtOldStart = DateTime.Now;
        }
        #endregion UTILITY METHOD

    }
}
