/*
 * Code-behind for a three-tab profile screen (account, general, points) that routes every user
 * action through one ProfileViewModel, which is also the page's BindingContext. The constructor
 * builds the tabs. Each OnAppearing reloads the profile and game info while the switch handlers
 * are detached. The remaining handlers update server-side settings, change the language,
 * unsubscribe the user, share an invitation link or redeem catalog awards. Every popup is shown by
 * putting a view into MessageBoxContentView and making it visible, and its close action hides that
 * container again.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Pages.Popup;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Newtonsoft.Json;
using Plugin.Share;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage
    {
        /// <summary>
        /// Same instance as BindingContext, so values the handlers change here show up in the bound
        /// controls.
        /// </summary>
        ProfileViewModel ViewModel;
        double SlideStepValue = 1;
        /// <summary>
        /// Cleared once SwitchAlertShowLimit has finished sending the new limit.
        /// </summary>
        bool SliderUpdating = false;

        /// <summary>
        /// goToPoints picks the initially selected tab: POINTS when true, PROFILE otherwise.
        /// </summary>
        public ProfilePage(bool goToPoints = false)
        {
            InitializeComponent();
            // Items of lstRewardLevels are built in code by CreateRewardLevelView instead of a
            // XAML template.
            BindableLayout.SetItemTemplate(lstRewardLevels, new DataTemplate(CreateRewardLevelView));
            // Exactly one option is flagged as selected, because the PROFILE and POINTS flags are
            // opposites; GENERAL is never preselected.
            var tabOptions = new List<TabOption>()
            {
                new TabOption() { Name = Language.GetStringByKey("Profile_TAB_Account"), Key = "PROFILE", IsSelected = !goToPoints },
                new TabOption() { Name = Language.GetStringByKey("Profile_TAB_General"), Key = "GENERAL" },
                new TabOption() { Name = Language.GetStringByKey("Profile_TAB_Points"), Key =  "POINTS", IsSelected = goToPoints },
            };
            BindingContext = ViewModel = new ProfileViewModel();
            ViewModel.TabOptions = tabOptions;
            if (goToPoints)
            {
                // Besides the IsSelected flag, the tab control's selected item is set to the same
                // POINTS option instance.
                tabControl.ItemSelected = ViewModel.TabOptions.FirstOrDefault(x => x.Key == "POINTS");
            }
        }

        /// <summary>
        /// Detaches the three switch handlers before loading, so switches flipped by newly bound
        /// profile values do not send updates back, then re-attaches them after both loads. If
        /// either await throws, the re-attach lines are not reached.
        /// </summary>
        public async void InizializeViewModel()
        {
            // -- Unassign Switcher function
            switchMail.Toggled -= SwitcherMail_Toggled;
            switchGPS1.Toggled -= SwitcherGPS_Toggled;
            switchGPS2.Toggled -= SwitcherGPSBackground_Toggled;
            // -- Resume
            await ViewModel.GetProfile();
            await ViewModel.GameGetMyInfo();
            switchMail.Toggled += SwitcherMail_Toggled;
            switchGPS1.Toggled += SwitcherGPS_Toggled;
            switchGPS2.Toggled += SwitcherGPSBackground_Toggled;
        }

        private async void BackButton_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited (async void), so the page can be on screen before the profile data
            // arrives.
            InizializeViewModel();
        }

        /// <summary>
        /// Acts only when the sender is an ImageButton bound to a Languages item. It marks that
        /// language as current, sends it to the server, reloads the labels, saves the language list
        /// as JSON under "1SafeLanguages" and restarts at home.
        /// </summary>
        private async void ChangeLanguage_Clicked(object sender, EventArgs e)
        {
            if (sender is Xamarin.Forms.ImageButton button)
            {
                if (button.BindingContext is Languages language)
                {
                    Settings.LanguageDesc = language.Description;
                    // update
                    foreach (Languages l in App.AllLanguages)
                    {
                        // The match ignores case, so "English" and "ENGLISH" both mark the entry;
                        // every other entry is set to false.
                        l.CurrentLanguage = l.Description.ToUpper() == language.Description.ToUpper();
                    }
                    await ViewModel.UpdateUserLanguage();
                    await ViewModel.GetAllLabelsByLanguageDescrBasePage();
                    string ObjectSave = JsonConvert.SerializeObject(App.AllLanguages);
                    // Saved after the loop, so the stored list carries the updated CurrentLanguage
                    // flags.
                    ISaveLoadFileShared.SaveFile("1SafeLanguages", ObjectSave);
                    App.DoHome();
                }
            }
        }

        /// <summary>
        /// The notification setting is sent only when the logged-in user has an email; with a null
        /// or empty email the switch is forced off and an alert explains why.
        /// </summary>
        private async void SwitcherMail_Toggled(object sender, ToggledEventArgs e)
        {
            if (!string.IsNullOrEmpty(Settings.UserLoggedIn.Email))
            {
                await ViewModel.UpdateUserMailNotificationStatus();
            }
            else
            {
                // Azzero [Forcco FALSE] lo switch è visivo
                ((Switch)sender).IsToggled = false;
                // Popup pattern used throughout: make the container visible, set its content, and
                // hide it again in the button callback.
                MessageBoxContentView.IsVisible = true;
                MessageBoxContentView.Content = PopupView.ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitle"), Language.GetStringByKey("PROFILO_MissingEmail_OnEnableNotification"), Language.GetStringByKey("MEX_AlertConfirmOK"), new EventHandler((senderr, ee) =>
                {
                    MessageBoxContentView.IsVisible = false;
                }), Constants.LightBlue, Constants.White);
            }
        }

        /// <summary>
        /// Raises the app-wide map reload flag before sending the new limit. Callers do not await
        /// this, so the taps return before the server call ends.
        /// </summary>
        private async void SwitchAlertShowLimit(int alertLimit)
        {
            App.ForceReloadMapOnSLChange = true;
            await ViewModel.UpdateUserShowAlertLimit(alertLimit);
            SliderUpdating = false;
        }

        /// <summary>
        /// Passes no toggle value; the view model call itself decides what to send.
        /// </summary>
        private async void SwitcherGPS_Toggled(object sender, ToggledEventArgs e)
        {
            await ViewModel.UpdateUserAdaptiveGPSStatus();
        }

        private async void SwitcherGPSBackground_Toggled(object sender, ToggledEventArgs e)
        {
            await ViewModel.UpdateUserAdaptiveGPSSBackground();
        }

        /// <summary>
        /// The confirm callback starts UnsubscribeUser without hiding the popup; only cancel hides
        /// it.
        /// </summary>
        private void BtnUsebscribe_Clicked(object sender, EventArgs e)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlertConfirmCancel(Language.GetStringWithCharByString("PROFILE_UNSUSCRIBE_CONFIRM"), new EventHandler((senderr, ee) =>
            {
                UnsubscribeUser();
            }), new EventHandler((senderr, ee) =>
            {
                MessageBoxContentView.IsVisible = false;
            }));
        }

        /// <summary>
        /// IsBusy wraps only the server call. The exact string "BYEBYE" counts as success and logs
        /// out; any other result, including null, shows an error popup.
        /// </summary>
        private async void UnsubscribeUser()
        {
            IsBusy = true;
            string result = await ViewModel.UnsubscribeUserByPhoneOnAPP();
            IsBusy = false;
            if (result == "BYEBYE")
            {
                App.DoLogout();
            }
            else
            {
                ShowError(Language.GetStringByKey("MEX_AlertGPSError"));
            }
        }

        /// <summary>
        /// Public, red-toned alert with a single OK button that hides the container.
        /// </summary>
        public void ShowError(string error)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitleError"), error, Language.GetStringByKey("MEX_AlertConfirmOK"), new EventHandler((senderr, ee) =>
            {
                MessageBoxContentView.IsVisible = false;
            }), Constants.LightRed, Constants.White);
        }

        private void OpenUserAddressPage(object sender, EventArgs e)
        {
            // Push is not awaited; the two flags are passed as true and false.
            Navigation.PushAsync(new UserAddressPage(true, false));
        }

        /// <summary>
        /// Together with Plus_Tapped this keeps AlertShowLimit in 0..3. For example, at 0 the check
        /// 0 - 1 &gt;= 0 fails and nothing is sent; at 2 the value becomes 1 and 1 is sent.
        /// </summary>
        private void Minus_Tapped(object sender, EventArgs e)
        {
            if ((ViewModel.AlertShowLimit - 1) >= 0)
            {
                ViewModel.AlertShowLimit--;
                // update
                SwitchAlertShowLimit(ViewModel.AlertShowLimit);
            }
        }



        /// <summary>
        /// Asks the server for an invitation code first; sharing happens only when InvitationInfo
        /// is non-null afterwards.
        /// </summary>
        private async void BtnGamingProceed_Clicked(object sender, EventArgs e)
        {
            // -- Create Invitation Code
            await ViewModel.GameCreateInvitationCode();
            if (ViewModel.InvitationInfo != null)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The @@URL@@ placeholder in the localized text is replaced by the invitation
                    // link; the Android and other branches make the same call.
                    await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage { Text = Language.GetStringByKey("DOWNLOAD_1SAFE_TEXT").Replace("@@URL@@", ViewModel.InvitationInfo.InvitationLink) });
                }
                else
                {
                    await CrossShare.Current.Share(new Plugin.Share.Abstractions.ShareMessage { Text = Language.GetStringByKey("DOWNLOAD_1SAFE_TEXT").Replace("@@URL@@", ViewModel.InvitationInfo.InvitationLink) });
                }
            }
        }

        /// <summary>
        /// Acts only when the tapped view is bound to a catalog item with CanBeBuyed set. The
        /// Redeem button does not hide this popup; ReedemAward later replaces its content.
        /// </summary>
        private async void BtnGamingReedem_Clicked(object sender, EventArgs e)
        {
            if (sender is View frame && frame.BindingContext is GameGetMyInfoCatalog catalogItem)
            {
                if (catalogItem.CanBeBuyed)
                {
                    MessageBoxContentView.IsVisible = true;
                    FormattedString fswb = new FormattedString();
                    fswb.Spans.Add(new Span { Text = Language.GetStringByKey("PROFILE_GAMING_YOUWIN"), Style = (Style)Application.Current.Resources["TitleBig_Black"] });
                    fswb.Spans.Add(new Span { Text = catalogItem.Title });
                    MessageBoxContentView.Content = new PopupGamingInfo(fswb, null
                        , new ButtonConfig
                        {
                            IsVisible = true,
                            Text = Language.GetStringByKey("PROFILE_GAMING_BTN_Reedem"),
                            BtnAction = () =>
                            {
                                ReedemAward(catalogItem);
                            }
                        }, new ButtonConfig
                        {
                            IsVisible = true,
                            Text = Language.GetStringByKey("BTN_CLOSE"),
                            BtnAction = () =>
                            {
                                MessageBoxContentView.IsVisible = false;
                            },
                        });
                }
            }
        }

        /// <summary>
        /// Collects the award by ID and shows a result popup that depends on the outcome. When the
        /// call fails with an empty errorType, nothing changes and the confirmation popup stays as
        /// it was.
        /// </summary>
        private async void ReedemAward(GameGetMyInfoCatalog item)
        {
            if (item != null)
            {
                (bool isSuccess, string errorType) = await ViewModel.CollectAward(item.ID);
                if (isSuccess)
                {
                    // Game info is refreshed before the popup so the bound points and catalog
                    // reflect the redemption.
                    await ViewModel.GameGetMyInfo();
                    MessageBoxContentView.IsVisible = true;
                    FormattedString fswb = new FormattedString();
                    fswb.Spans.Add(new Span { Text = Language.GetStringByKey("PROFILE_GAMING_YOUREEDEM"), Style = (Style)Application.Current.Resources["TitleBig_Black"] });
                    fswb.Spans.Add(new Span { Text = item.Title });
                    Action btnGoToModuleAction = null;
                    FormattedString fstext = new FormattedString();
                    // Typology is a string compared against the enum member's name.
                    if (item.Typology == GameGetMyInfoCatalog.TypologyValues.Module.ToString())
                    {
                        // If no active module has the item's IdModule, the popup gets no
                        // description and no proceed action.
                        AppModule module = App.ActiveModules.FirstOrDefault(x => x.ID == item.IdModule);
                        if (module != null)
                        {
                            fstext.Spans.Add(new Span { Text = Language.GetStringByKey("PROFILE_GAMING_CAN_ACCESS") });
                            fstext.Spans.Add(new Span { Text = module.Title, Style = (Style)Application.Current.Resources["Medium_Description_Blue"] });
                            // Only these two module names get a proceed action; other modules show
                            // just the access text.
                            if (module.Name == "CYBERBULLYING")
                            {
                                btnGoToModuleAction = () =>
                                {
                                    App.DoCyberbullyingPage();
                                };
                            }
                            else if (module.Name == "SAFENET_PREMIUM")
                            {
                                btnGoToModuleAction = () =>
                                {
                                    // Takes the first config with both Code and EnableConsole
                                    // false; if there is none, null is passed on.
                                    MonitoringConfigApp appToLoad = App.MonitoringConfigs.FirstOrDefault(x => x.Code == false && x.EnableConsole == false);
                                    App.DoMonitoringStartPage(appToLoad, "SEGUIMI", Language.GetStringByKey("Title_Seguimi_Function"));
                                };
                            }
                        }
                    }
                    else if (item.Typology == GameGetMyInfoCatalog.TypologyValues.Others.ToString())
                    {
                        fstext.Spans.Add(new Span { Text = Language.GetStringByKey("PROFILE_GAMING_RECEIVE_CODE") });
                    }
                    MessageBoxContentView.Content = new PopupGamingInfo(fswb, fstext
                        , new ButtonConfig
                        {
                            IsVisible = btnGoToModuleAction != null,
                            Text = Language.GetStringByKey("PROFILE_GAMING_BTN_Proceed"),
                            BtnAction = btnGoToModuleAction
                        }, new ButtonConfig
                        {
                            IsVisible = true,
                            Text = Language.GetStringByKey("BTN_CLOSE"),
                            BtnAction = () =>
                            {
                                MessageBoxContentView.IsVisible = false;
                            },
                        });
                }else if (!string.IsNullOrEmpty(errorType)) {
                    FormattedString fswb = new FormattedString();
                    // The error title key is built from errorType, e.g. "LIMIT" gives
                    // "PROFILE_GAMING_ERR_LIMIT".
                    fswb.Spans.Add(new Span { Text = Language.GetStringByKey("PROFILE_GAMING_ERR_" + errorType), Style = (Style)Application.Current.Resources["TitleBig_Black"] });
                    // Empty description and a hidden proceed button, so only Close is offered.
                    MessageBoxContentView.Content = new PopupGamingInfo(fswb, ""
                        , new ButtonConfig
                        {
                            IsVisible = false,
                        }, new ButtonConfig
                        {
                            IsVisible = true,
                            Text = Language.GetStringByKey("BTN_CLOSE"),
                            BtnAction = () =>
                            {
                                MessageBoxContentView.IsVisible = false;
                            },
                        });
                }
            }
        }

        /// <summary>
        /// Upper bound of the 0..3 range: at 3 the check 3 + 1 &lt;= 3 fails and the tap is
        /// ignored.
        /// </summary>
        private void Plus_Tapped(object sender, EventArgs e)
        {
            if ((ViewModel.AlertShowLimit + 1) <= 3)
            {
                ViewModel.AlertShowLimit++;
                // update
                SwitchAlertShowLimit(ViewModel.AlertShowLimit);
            }
        }
    }
}
