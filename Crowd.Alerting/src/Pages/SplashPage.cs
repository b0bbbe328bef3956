/*
 * Shows a logo with one status label under it and runs the app's startup sequence from the
 * constructor. CheckPhoneStatus either stops at a rooted or jailbroken alert or starts
 * GetParameterInitial. GetParameterInitial runs App.CheckUserInfoStartUp, then loads parameters,
 * translations and resources, either by downloading them through the view model or by reloading
 * JSON saved on the device. It rewrites lblRegister before each step. If the App collections it
 * checks are all filled, it calls FirstRun, which checks the app version and then opens login,
 * address entry, home, or home from a saved push. UserAddressIsNeeded sets the userInfoLoaded
 * field, and FirstRun reads that field straight after awaiting it, so the two must run in that
 * order.
 */
using System;
using System.Threading.Tasks;
using Crowd.Alerting;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public class SplashPage : BasePage<SplashViewModel>
    {
        DateTime dtStart;
        DateTime dtEnd;
        /// <summary>
        /// True only after UserAddressIsNeeded got a valid profile with data. FirstRun uses it so
        /// that a failed profile request never marks the personal info as set.
        /// </summary>
        bool userInfoLoaded;
        Label lblLanguage = new Label();
        /// <summary>
        /// The only progress text on screen. GetParameterInitial overwrites it before each load
        /// step and then with the registered-user count, and FirstRun puts exception messages here.
        /// </summary>
        Label lblRegister = new Label();
        StackLayout MAINLayoutSplash = new StackLayout();
        public SplashPage()
        {
            dtStart = DateTime.Now;
            App.CurrentPage = Constants.PageType.SPLASHPAGE;
            MainContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            MainContentView.HorizontalOptions = LayoutOptions.FillAndExpand;

            MAINLayoutSplash.Orientation = StackOrientation.Vertical;
            MAINLayoutSplash.VerticalOptions = LayoutOptions.FillAndExpand;
            MAINLayoutSplash.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Thickness order is left, top, right, bottom: 15 on the sides and bottom, and no top
            // padding.
            MAINLayoutSplash.Padding = new Thickness(15, 0, 15, 15);

            MainContentView.Content = MAINLayoutSplash;

            // "logo" is used as the image source name. CenterAndExpand on both axes takes up the
            // spare height, which pushes the status label added next to the bottom.
            Image imgSplash = new Image { Source = "logo" };
            imgSplash.VerticalOptions = LayoutOptions.CenterAndExpand;
            imgSplash.HorizontalOptions = LayoutOptions.CenterAndExpand;
            imgSplash.WidthRequest = 300;
            imgSplash.HeightRequest = 300;
            MAINLayoutSplash.Children.Add(imgSplash);

            lblRegister.Style = AppStyles.Label_White_BIG_Center_Bold;
            MAINLayoutSplash.Children.Add(lblRegister);

            // Startup begins here. When loading is allowed, CheckPhoneStatus calls the async void
            // GetParameterInitial, so the constructor returns before any data is loaded and
            // nothing can await the sequence.
            CheckPhoneStatus();
        }

        /// <summary>
        /// The rooted/jailbroken flag is only honoured for a logged-in user. Without a login the
        /// loading always goes ahead, and CheckUserInfoStartUp below gets another chance to block.
        /// </summary>
        void CheckPhoneStatus()
        {
            if (Settings.IsLoggedIn)
            {
                // For the two phone numbers listed here, the global rooted/jailbroken flag is
                // cleared before it is read, so those accounts always go on to loading. This line
                // reads Settings.UserLoggedIn without a null check whenever IsLoggedIn is true.
                if (Settings.UserLoggedIn.Phone == "+3900000001" || Settings.UserLoggedIn.Phone == "+3900000002")
                {
                    App.IsRootedJailBroken = false;
                }
                // Any platform other than Android takes the else branch. The two branches differ
                // only in the message key.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.IsRootedJailBroken)
                    {
                        // OK only hides the message box. GetParameterInitial is never called on
                        // this path, so the splash page stays up with no further loading.
                        ShowCustomAlert(App.LanguageDownload("", "Attention"), App.LanguageDownload("", "RootedAndroid"), "OK", new EventHandler((senderr, ee) =>
                         {
                             MessageBoxContentView.IsVisible = false;
                         }), Constants.LightRed, Constants.White, "");
                    }
                    else
                    {
                        GetParameterInitial();
                    }
                }
                else
                {
                    if (App.IsRootedJailBroken)
                    {
                        ShowCustomAlert(App.LanguageDownload("", "Attention"), App.LanguageDownload("", "JailbreakIOS"), "OK", new EventHandler((senderr, ee) =>
                        {
                            MessageBoxContentView.IsVisible = false;
                        }), Constants.LightRed, Constants.White, "");
                    }
                    else
                    {
                        GetParameterInitial();
                    }
                }

            }
            else
            {
                GetParameterInitial();
            }
        }

        /// <summary>
        /// Declared async void, so nobody awaits it, and an exception thrown after an await does
        /// not reach the constructor.
        /// </summary>
        async void GetParameterInitial()
        {
            App.ForceLog("START GetParameterInitial", "SPLASHPAGE", "GetParameterInitial");
            Settings.MySearchPosText = "";
            // The device locale is used only when no language description is saved yet, so a
            // language already stored is kept.
            if (string.IsNullOrEmpty(Settings.LanguageDesc))
            {
                Settings.LanguageDesc = Language.Locale();
            }
            // The user check must finish before any data is loaded. Every result other than
            // "PHONECRITICAL" lets loading continue.
            string resultCheck = await App.CheckUserInfoStartUp();
            // "PHONECRITICAL" from CheckUserInfoStartUp is handled like a rooted or jailbroken device: only the
            // platform-specific alert is shown.
            if (resultCheck != "PHONECRITICAL")
            {
                #region PARAMETERS
                // The three regions follow one rule. If Settings says a download is needed, the
                // data is fetched from the server. Otherwise the JSON saved on the device is
                // reloaded, with a download as the fallback when the file is missing or empty.
                // Example: flag false and "1SafeParameters" empty gives the Download/Parameters
                // label and a GetAPPParameters call.
                if (Settings.NeedDownloadAppParameters)
                {
                    // The label is set before the await, so the step's text stays on screen while
                    // the request runs.
                    lblRegister.FormattedText = App.LanguageDownload("Download", "Parameters");
                    await ViewModel.GetAPPParameters();
                }
                else
                {
                    string appParametersJson = ISaveLoadFileShared.LoadFile("1SafeParameters");
                    if (!string.IsNullOrEmpty(appParametersJson))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Parameters");
                        await ViewModel.ReloadPararameters(appParametersJson);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Download", "Parameters");
                        await ViewModel.GetAPPParameters();
                    }
                }
                #endregion

                #region TRANSLATIONS
                // With the flag set, languages, labels and phone prefixes are all downloaded, in
                // that order.
                if (Settings.NeedDownloadTranslations)
                {
                    lblRegister.FormattedText = App.LanguageDownload("Download", "Languages");
                    await ViewModel.GetAllLanguages();

                    lblRegister.FormattedText = App.LanguageDownload("Download", "Labels");
                    await ViewModel.GetAllLabelsByLanguageDescr();

                    lblRegister.FormattedText = App.LanguageDownload("Download", "PhonePrefix");
                    await ViewModel.GetAllPhonePrefixes();
                }
                else
                {
                    // Without the flag, each saved file is checked on its own, in the order
                    // languages, phone prefixes, labels. A missing file triggers a download for
                    // that item only.
                    string translationsJSON = ISaveLoadFileShared.LoadFile("1SafeLanguages");
                    if (!string.IsNullOrEmpty(translationsJSON))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Languages");
                        await ViewModel.ReloadLanguages(translationsJSON);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Download", "Languages");
                        await ViewModel.GetAllLanguages();
                    }

                    string phonePrefixJSON = ISaveLoadFileShared.LoadFile("1SafePhonePrefix");
                    if (!string.IsNullOrEmpty(phonePrefixJSON))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "PhonePrefix");
                        await ViewModel.ReloadPhonePrefixes(phonePrefixJSON);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Download", "PhonePrefix");
                        await ViewModel.GetAllPhonePrefixes();
                    }

                    string languageJSON = ISaveLoadFileShared.LoadFile("1SafeTranslations");
                    if (!string.IsNullOrEmpty(languageJSON))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Labels");
                        await ViewModel.ReloadTranslations(languageJSON);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Labels");
                        await ViewModel.GetAllLabelsByLanguageDescr();
                    }
                }
                #endregion

                #region RESOURCES
                // With the flag set, both resources and categories are downloaded. Categories come
                // after resources.
                if (Settings.NeedDownloadResources)
                {
                    lblRegister.FormattedText = App.LanguageDownload("Download", "Resources");
                    await ViewModel.GetAllResources();
                    lblRegister.FormattedText = App.LanguageDownload("Download", "Categories");
                    await ViewModel.GetAllCategoryInsert();
                }
                else
                {
                    string resourcesJSON = ISaveLoadFileShared.LoadFile("1SafeResources");
                    if (!string.IsNullOrEmpty(resourcesJSON))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Resources");
                        await ViewModel.ReloadResources(resourcesJSON);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Download", "Resources");
                        await ViewModel.GetAllResources();
                    }
                    // The categories file is checked separately from resources, so one can be
                    // reloaded while the other is downloaded.
                    string categoriesJSON = ISaveLoadFileShared.LoadFile("1SafeCategories");
                    if (!string.IsNullOrEmpty(categoriesJSON))
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Reload", "Categories");
                        await ViewModel.ReloadCategory(categoriesJSON);
                    }
                    else
                    {
                        lblRegister.FormattedText = App.LanguageDownload("Download", "Categories");
                        await ViewModel.GetAllCategoryInsert();
                    }
                }
                #endregion

                dtEnd = DateTime.Now;

                // Startup goes on only if languages, translations, parameters and resources are
                // all non-null and non-empty. Categories and phone prefixes are not checked here.
                // If any of the four fails, FirstRun never runs and the splash page stays up
                // behind the alert.
                if (App.AllLanguages != null && App.AllLanguages.Count > 0 && App.Translations != null && App.Translations.Count > 0 && App.Parameters != null && App.Parameters.Count > 0 && App.AllResources != null && App.AllResources.Count > 0)
                {
                    // The count comes back as a string and is shown only when it is neither empty
                    // nor "0". Example: "1250" gives the LBL_RegistratiSplash text followed by ":
                    // 1250". If that key yields null, the text is just ": 1250", because ?.
                    // returns null and concatenation treats null as empty.
                    string GetNumberRegistered = await ViewModel.GetNumberRegistered();
                    if(GetNumberRegistered != "" && GetNumberRegistered != "0")
                    {
                        lblRegister.FormattedText = Language.GetFormattedStringByKey("LBL_RegistratiSplash")?.ToString() + ": " + GetNumberRegistered;
                    }
                    // FirstRun catches its own exceptions, so this await does not throw from
                    // inside it.
                    await FirstRun();
                }
                else
                {
                    // Unlike the other alerts, this title and body are fixed English strings and
                    // are not looked up through App.LanguageDownload.
                    ShowCustomAlert("System boot error", "Please close and reopen the app.§If the problem persists please contact support@app.example","OK", new EventHandler((senderr, ee) =>
                    {
                        MessageBoxContentView.IsVisible = false;
                    }), Constants.LightRed, Constants.White, "");
                }
            }
            else
            {
                // A "PHONECRITICAL" result shows the same platform alert as CheckPhoneStatus, and
                // nothing is loaded.
                if (Device.RuntimePlatform == Device.Android)
                {
                    ShowCustomAlert(App.LanguageDownload("", "Attention"), App.LanguageDownload("", "RootedAndroid"), "OK", new EventHandler((senderr, ee) =>
                    {
                        MessageBoxContentView.IsVisible = false;
                    }), Constants.LightRed, Constants.White, "");
                }
                else
                {
                    ShowCustomAlert(App.LanguageDownload("", "Attention"), App.LanguageDownload("", "JailbreakIOS"), "OK", new EventHandler((senderr, ee) =>
                    {
                        MessageBoxContentView.IsVisible = false;
                    }), Constants.LightRed, Constants.White, "");
                }
            }
        }

        /// <summary>
        /// Always returns true. Any exception is caught and its message is written to lblRegister,
        /// which leaves the user on the splash page with that text. All navigation goes through the
        /// App.Do* calls below.
        /// </summary>
        async Task<bool> FirstRun()
        {
            try
            {
                // The end of the loading phase is logged here, because GetParameterInitial only
                // reaches this point after its checks pass.
                App.ForceLog("END GetParameterInitial", "SPLASHPAGE", "GetParameterInitial");

                App.ForceLog("START FirstRun", "SPLASHPAGE", "FirstRun");
                bool versionOK = true;
                // An empty result means the installed version is accepted. Any other value is the
                // version put into the alert. Example: installed "1.2" and result "1.5" gives
                // MEX_VersionOld with @@USER@@ set to 1.2 and @@VERSION@@ set to 1.5.
                string testVersion = await ViewModel.CheckVersion(Device.RuntimePlatform, IDeviceShared.Version());
                if (testVersion != "")
                {
                    string VERSION_IOS_STORE = "";
                    string VERSION_ANDROID_STORE = "";

                    // Both store parameters are read on every platform and both are passed to
                    // ShowErrorVERSIONUPDATE.
                    VERSION_IOS_STORE = Settings.GetParameterValue("VERSION_IOS_STORE");
                    VERSION_ANDROID_STORE = Settings.GetParameterValue("VERSION_ANDROID_STORE");

                    // Once this is false, none of the navigation below runs, and the user stays on
                    // the splash page with the update alert.
                    versionOK = false;
                    string labelAlert = Language.GetStringWithCharByString("MEX_VersionOld");
                    labelAlert = labelAlert.Replace("@@USER@@", IDeviceShared.Version());
                    labelAlert = labelAlert.Replace("@@VERSION@@", testVersion);

                    ShowErrorVERSIONUPDATE(labelAlert, VERSION_IOS_STORE, VERSION_ANDROID_STORE);
                }
                if (versionOK)
                {
                    lblLanguage.FormattedText = Language.GetFormattedStringByKey("SPLASH_Message");

                    if (Settings.IsLoggedIn)
                    {
                        // On Android the push-token refresh runs as a Task.Run that is not
                        // awaited. Navigation does not wait for it, and its exceptions are not
                        // seen here.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            Task.Run(() =>
                            {
                                PushHelper.Shared.Settings_PushTokenDidChange(false);
                            });
                        }
                        App.ForceLog("Check Settings.IsLoggedIn - Check Badge and push", "SPLASHPAGE", "FirstRun");
                        // Until the personal info is marked as set, the user's server profile
                        // decides the next page. If the profile request fails, UserAddressIsNeeded
                        // returns false, so the user goes home and the flag stays unset.
                        if (!Settings.PersonalInfoAlreadySet)
                        {
                            // Reads userInfoLoaded, which only this awaited call sets, so nothing
                            // may run between the call and the check below.
                            if (await UserAddressIsNeeded())
                            {
                                App.DoUserAddress(false);
                            }
                            else
                            {
                                // The flag is set only when the profile loaded and already has
                                // both an address and an email.
                                if (userInfoLoaded)
                                {
                                    Settings.PersonalInfoAlreadySet = true;
                                }
                                App.DoHome();
                            }
                        }
                        else
                        {
                            // The ten push types listed open home from the push. Any other type,
                            // or no saved push, opens plain home.
                            if (Settings.LastPush != null)
                            {
                                switch (Settings.LastPush.Type())
                                {
                                    case PushObject.PushType.NEWS:
                                    case PushObject.PushType.GENERIC:
                                    case PushObject.PushType.ALERT:
                                    case PushObject.PushType.VEHICLE:
                                    case PushObject.PushType.MONITORING_ALL:
                                    case PushObject.PushType.MONITORING_ERROR:
                                    case PushObject.PushType.MONITORING_ALERT:
                                    case PushObject.PushType.SAFENETLINK:
                                    case PushObject.PushType.COMMUNICATION:
                                    case PushObject.PushType.GAME:
                                    {
                                        App.DoHomeFromPush(Settings.LastPush);
                                        break;
                                    }
                                    default:
                                    {
                                        App.DoHome();
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                App.DoHome();
                            }
                        }
                    }
                    else
                    {
                        App.ForceLog("Check Settings.IsLoggedIn - NOT LOGGED GO TO LOGIN HOME", "SPLASHPAGE", "FirstRun");
                        // A saved user whose State is "DELETED" gets no navigation at all and
                        // stays on the splash page. Every other case, including no saved user,
                        // opens login.
                        if (Settings.UserLoggedIn != null)
                        {
                            if (Settings.UserLoggedIn.State != "DELETED")
                            {
                                App.DoLogin(false);
                            }
                        }
                        else
                        {
                            App.DoLogin(false);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                lblRegister.FormattedText = ex.Message;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the profile's Address or Email is null or empty. Example: Address ""
        /// with an email set gives true, which leads to DoUserAddress. A null response, an invalid
        /// response or null Data gives false, and userInfoLoaded stays false.
        /// </summary>
        public async Task<bool> UserAddressIsNeeded()
        {
            // Reset first, so a success from an earlier call cannot carry over to this one.
            userInfoLoaded = false;
            // The using block disposes the ApiService once the request and its check are done, on
            // either return path.
            using (var service = new ApiService())
            {
                var response = await service.GetInfoUser();
                if (response != null &&
                    response.IsValid && response.Data != null)
                {
                    userInfoLoaded = true;
                    return string.IsNullOrEmpty(response.Data.Address) || string.IsNullOrEmpty(response.Data.Email);
                }
            }
            return false;
        }
    }
}
