 /*
  * Drives the cyberbullying module's start screen, where the tiles for info pills and webinars
  * open only if the user has bought the module and otherwise open an in-page subscription panel.
  * Every gate refreshes the app-wide App.ActiveModules list through the view model, and the
  * purchase, trial, restore and voucher handlers read the module ID from that same list. On iOS
  * buying goes through the store helper, and the panel closes when the app resumes. On other
  * platforms a server request opens a payment web page, and an accepted voucher replays the
  * navigation stored in actionAfterRegistration. A promotional popup and free video are offered to
  * non-buyers while a configured date range is current.
  */
 using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Pages.Subscribe;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using MediaManager.Player;
using Plugin.Media.Abstractions;
using Plugin.SimpleAudioPlayer;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Cyberbullying
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartCyberbullyingPage : BaseContentPage
    {
        StartCyberbullyingViewModel ViewModel;
        /// <summary>
        /// Set when an iOS store purchase starts and cleared only after a successful purchase or
        /// restore, so it stays true after a failed or cancelled attempt.
        /// </summary>
        bool IsInAppPurchasePayment = false;
        /// <summary>
        /// Navigation deferred until a voucher is accepted in ApplyVoucher_Clicked. It is assigned
        /// only on non-iOS paths and never cleared, so it holds whichever target was stored last.
        /// </summary>
        Action actionAfterRegistration;
        public StartCyberbullyingPage()
        {
            InitializeComponent();
            BindingContext = ViewModel = new StartCyberbullyingViewModel();
            // Both calls are async void and not awaited. ActiveModuleIfInZone reads
            // App.ActiveModules synchronously before ShowPromotionPopup's CheckModuleEnabled
            // replaces it, so the zone check sees the list as it was when the page was built.
            ActiveModuleIfInZone();
            ShowPromotionPopup();
        }
        private async void ShowPromotionPopup()
        {
            // The module list is refreshed first, so only users who have not bought the module can
            // see the popup.
            var isEnabled = await CheckModuleEnabled();
            if (!isEnabled)
            {
                // The parameter holds one or two dd/MM/yyyy dates joined by '-'. A null or empty
                // value skips the popup entirely.
                var safeinternetRange = Crowd.Alerting.Helpers.Settings.GetParameterValue("SAFE_INTERNET_DAY__RANGE_DATE");
                if (!string.IsNullOrEmpty(safeinternetRange))
                {
                    var dates = safeinternetRange.Split('-').Select(x => DateTime.ParseExact(x, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)).ToList();
                    // The end bound is compared by date only, so the whole last day counts.
                    // With "01/02/2024-10/02/2024", 10/02 at 09:00 is still inside the range. With
                    // a single date and no '-', first and last are the same date.
                    if (DateTime.Now >= dates.FirstOrDefault().Date && DateTime.Now.Date <= dates.LastOrDefault().Date)
                    {
                        ViewModel.PromotionPopupIsVisible = true;
                    }
                }
            }
        }
        private async void ActiveModuleIfInZone()
        {
            // The null-conditional makes a list that is not yet loaded yield null, so the method
            // then does nothing.
            var safeinternetModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
            if (safeinternetModule != null)
            {
                // A trial starts only when a group that enables the trial also appears in
                // App.IdsGroupMonitoringArea and the module is not already bought.
                if (safeinternetModule.IdsGroupEnableTrialForUserInZone.Any(p => App.IdsGroupMonitoringArea.Contains(p)))
                {
                    if (!safeinternetModule.BuyedForUser)
                    {
                        //if Is overlapping with a zone in which the module must be activated 
                        await ViewModel.SubscribeToTrialModuleForZone(safeinternetModule.ID);
                    }
                }
            }
        }
        private void TopBar_OnRightItemClicked(object sender, EventArgs e)
        {
            // Opens onboarding under the view model's title. ViewDetails_Tapped opens the same
            // module's onboarding under a localized title instead.
            App.DoOnboaringPage(ViewModel.TitlePage, AppModule.AppModuleKey.CYBERBULLYING.ToString());
        }

        private async void ViewPromotionlVideo_Tapped(object sender, EventArgs e)
        {
            var videoId = Helpers.Settings.GetParameterValue("SAFE_INTERNET_DAY__FREE_VIDEO_ID");
            // The loader is hidden whether or not the video is found. An unknown ID simply leaves
            // the user on this page.
            LoaderView.IsVisible = true;
            var video = await ViewModel.GetWebinarByUid(videoId);
            if (video != null)
                await Navigation.PushAsync(new CyberVideoDetailPage(video));
            LoaderView.IsVisible = false;
        }
        private void ClosePromotionalPanel_Clicked(object sender, EventArgs e)
        {
            ViewModel.PromotionPopupIsVisible = false;
        }

        private void OpenSubscribePanel_Tapped(object sender, EventArgs e)
        {
            ViewModel.PromotionPopupIsVisible = false;
            // Only non-iOS stores the follow-up navigation. On iOS actionAfterRegistration is
            // never assigned, so an accepted voucher there only closes the panel.
            if (Device.RuntimePlatform != Device.iOS)
            {
                actionAfterRegistration = new Action(async () =>
                {
                    await Navigation.PushAsync(new InfoPillsPage(ViewModel.ModuleActive));
                });
            }
            SubscribeContentView.IsVisible = true;
        }

        /// <summary>
        /// Returns true only when the store reports success and the cached module is not already
        /// marked bought. A store success for a module already flagged BuyedForUser still returns
        /// false and leaves the panel open.
        /// </summary>
        private async Task<bool> BuyModule_IOS()
        {
            bool validPurchase = false;
            InAppBillingHelper helper = new InAppBillingHelper();
            IsInAppPurchasePayment = true;
            LoaderView.IsVisible = true;
            // Uses the list as last cached. With no list or no matching module, nothing is bought
            // and false is returned.
            var selectedAppModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
            if (selectedAppModule != null)
            {
                bool isBuyed = await helper.PurchaseItem(AppModule.AppModuleIOSKey.Cyber.ToString(), selectedAppModule.ID);
                if (isBuyed && !selectedAppModule.BuyedForUser)
                {
                    validPurchase = true;
                    SubscribeContentView.IsVisible = false;
                    LoaderView.IsVisible = false;
                    IsInAppPurchasePayment = false;
                }
                else
                    LoaderView.IsVisible = false;
            }
            LoaderView.IsVisible = false;
            return validPurchase;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On iOS the panel closes on app resume. The handler is added here and removed in
            // OnDisappearing, so each appearance adds exactly one. On other platforms the panel
            // closes every time the page reappears.
            if (Device.RuntimePlatform == Device.iOS)
            {
                App.OnResumeHandler += AfterResume;
            }
            else
                AfterResume();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                App.OnResumeHandler -= AfterResume;
            }
        }
        protected async void AfterResume()
        {
            // Posting to the main thread keeps the visibility change on the UI thread, whichever
            // thread raises the resume event.
            Device.BeginInvokeOnMainThread(() =>
            {
                SubscribeContentView.IsVisible = false;
            });

        }

        /// <summary>
        /// Refreshes the modules and opens the pills if the module is bought. Otherwise it shows
        /// the subscribe panel, and on non-iOS it first stores the same navigation so a later
        /// accepted voucher opens the pills.
        /// </summary>
        private async void InfoPills_Tapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                //Check if user buyed this module in past months
                var result = await CheckModuleEnabled();
                if (result)
                    await Navigation.PushAsync(new InfoPillsPage(ViewModel.ModuleActive));
                else
                    SubscribeContentView.IsVisible = true;
            }
            else
            {
                //Check if user buyed this module in past months
                var result = await CheckModuleEnabled();
                if (result)
                    await Navigation.PushAsync(new InfoPillsPage(ViewModel.ModuleActive));
                else
                {
                    actionAfterRegistration = new Action(async () =>
                    {
                        await Navigation.PushAsync(new InfoPillsPage(ViewModel.ModuleActive));
                    });
                    SubscribeContentView.IsVisible = true;
                }
            }
        }
        /// <summary>
        /// Same gate as InfoPills_Tapped, targeting the webinar list instead.
        /// </summary>
        private async void Webinar_Tapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                //Check if user buyed this module in past months
                var result = await CheckModuleEnabled();
                if (result)
                    await Navigation.PushAsync(new CyberVideoListPage(ViewModel.ModuleActive));
                else
                    SubscribeContentView.IsVisible = true;
            }
            else
            {
                //Check if user buyed this module in past months
                var result = await CheckModuleEnabled();
                if (result)
                    await Navigation.PushAsync(new CyberVideoListPage(ViewModel.ModuleActive));
                else
                {
                    actionAfterRegistration = new Action(async () =>
                    {
                        await Navigation.PushAsync(new CyberVideoListPage(ViewModel.ModuleActive));
                    });
                    SubscribeContentView.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// On iOS this starts a store purchase. Elsewhere it asks the view model for a paid
        /// subscription request (trial flag false) and shows it in a modal web page with the
        /// module's amount and currency.
        /// </summary>
        private async void Subscribe_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                await BuyModule_IOS();
            }
            else
            {
                var selectedAppModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
                if (selectedAppModule != null)
                {
                    var request = await ViewModel.SubscribeToModule(selectedAppModule.ID, false);
                    await Navigation.PushModalAsync(new SubscribeWebViewPage(request, selectedAppModule.UnitAmountDecimal, selectedAppModule.Currency, false));
                }
            }
        }
        /// <summary>
        /// Identical to Subscribe_Clicked, except that the trial flag passed to both the view model
        /// and the web page is true.
        /// </summary>
        private async void StartTrial_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                await BuyModule_IOS();
            }
            else
            {
                var selectedAppModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
                if (selectedAppModule != null)
                {
                    var request = await ViewModel.SubscribeToModule(selectedAppModule.ID, true);
                    await Navigation.PushModalAsync(new SubscribeWebViewPage(request, selectedAppModule.UnitAmountDecimal, selectedAppModule.Currency, true));
                }
            }
        }

        private void Voucher_Clicked(object sender, EventArgs e)
        {
            // Each tap flips the voucher field between shown and hidden.
            ViewModel.ViewVoucherField = !ViewModel.ViewVoucherField;
        }
        private void OpenTerms_Tapped(object sender, EventArgs e)
        {
            // The overlay is made visible before its content is set. The OK handler only hides it,
            // and the next popup replaces the content.
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlertScroll(Language.GetStringByKey("MEX_AlertTitle"),
                                                                      Language.GetStringByKey("PAYMENT_TERMS_DESC"),
                                                                      Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                                      (senderr, ee) =>
                                                                      {
                                                                          MessageBoxContentView.IsVisible = false;
                                                                      }, Constants.LightBlue, Constants.White);
        }

        private void OpenPrivacy_Tapped(object sender, EventArgs e)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlertScroll(Language.GetStringByKey("MEX_AlertTitle"),
                                                                   Language.GetStringByKey("PRIVACY_Message_Conditions"),
                                                                   Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                                   (senderr, ee) =>
                                                                   {
                                                                       MessageBoxContentView.IsVisible = false;
                                                                   }, Constants.LightBlue, Constants.White);
        }

        private async void RestorePurchase_Tapped(object sender, EventArgs e)
        {
            // A restore goes ahead only if the store reports a valid subscription for the
            // cyberbullying key. Otherwise the tap does nothing.
            if (await CheckModuleEnabled_IOS())
            {
                var selectedAppModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
                if (selectedAppModule != null)
                {
                    // The restored subscription is sent with the module ID and three empty
                    // strings. Only Item1 of the returned tuple is read; when it is true the panel
                    // closes and the purchase flag is cleared.
                    var w = await ViewModel.SubscribeWithCode_IOS(selectedAppModule.ID, "", "", "");
                    var result = w.Item1;
                    if (result)
                    {
                        SubscribeContentView.IsVisible = false;
                        IsInAppPurchasePayment = false;
                    }
                }
            }
        }
        /// <summary>
        /// Wraps the store helper's subscription check and returns exactly its result.
        /// </summary>
        async Task<bool> CheckModuleEnabled_IOS()
        {
            bool result = false;

            InAppBillingHelper helper = new InAppBillingHelper();
            bool isValid = await helper.Check_IOS_Subscription(AppModule.AppModuleIOSKey.Cyber.ToString());
            if (isValid)
            {
                result = true;
            }

            return result;
        }
        private async void ApplyVoucher_Clicked(object sender, EventArgs e)
        {
            // A null or empty voucher code does nothing, and no error is shown.
            if (!string.IsNullOrEmpty(ViewModel.VoucherCode))
            {
                var selectedAppModule = App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString());
                if (selectedAppModule != null)
                {
                    LoaderView.IsVisible = true;
                    var result = await ViewModel.SubscribeWithCode(selectedAppModule.ID, ViewModel.VoucherCode);
                    if (!result.Item1)
                    {
                        // Item2 carries the error that ErrorHelper maps to the message shown for
                        // the voucher field.
                        ViewModel.VoucherCodeError = ErrorHelper.GetErrorMessage(result.Item2);
                    }
                    else
                    {
                        SubscribeContentView.IsVisible = false;
                        // Replays the navigation stored when the panel was opened from a gated
                        // tile. The null-conditional covers iOS and the case where nothing was
                        // stored.
                        actionAfterRegistration?.Invoke();
                    }
                    // The loader is hidden after both a rejected and an accepted voucher.
                    LoaderView.IsVisible = false;
                }
            }
        }

        private void ViewDetails_Tapped(object sender, EventArgs e)
        {
            App.DoOnboaringPage(Language.GetStringByKey("CYBERBULLYING_TITLE"), AppModule.AppModuleKey.CYBERBULLYING.ToString());
        }

        async Task<bool> CheckModuleEnabled()
        {
            //Update App Modules for user
            LoaderView.IsVisible = true;
            // Overwrites the shared static list, so every later module lookup on this page reads
            // the refreshed entries.
            App.ActiveModules = await ViewModel.GetActiveModule();
            LoaderView.IsVisible = false;

            // Comparing the nullable result with true turns a null list into false. A list whose
            // cyberbullying entry has BuyedForUser false also gives false.
            return App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString() && x.BuyedForUser) == true;
        }

        void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void CloseSubscripePanel_Clicked(object sender, EventArgs e)
        {
            // Only hides the panel. Any stored actionAfterRegistration is kept for the next time
            // the panel opens.
            SubscribeContentView.IsVisible = false;
        }

        private void ManageSubscription_Tapped(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new ManageSubscriptionPage());
        }
    }
}
