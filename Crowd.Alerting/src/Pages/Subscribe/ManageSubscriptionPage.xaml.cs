/*
 * Shows the app modules and lets the user subscribe, start a trial or unsubscribe. Refresh loads
 * the active modules into the shared App.ActiveModules and into the bound ViewModel.AppModules,
 * with LoaderView shown while it runs. Tapping a module stores it as ViewModel.AppModuleSelected
 * and opens the subscribe panel. The subscribe and trial buttons then branch on platform: iOS buys
 * through InAppBillingHelper, while other platforms get a URL from the view model and push a
 * SubscribeWebViewPage. On iOS the list reloads when the app resumes, and elsewhere it reloads
 * each time the page appears.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Crowd.Alerting.Models;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Services;
using Crowd.Alerting.Pages.Monitoring;

namespace Crowd.Alerting.Pages.Subscribe
{
    public partial class ManageSubscriptionPage : BaseContentPage
    {
        /// <summary>
        /// Also the page's BindingContext, so the module list and the current selection reach the
        /// XAML through this object.
        /// </summary>
        ManageSubscriptionViewModel ViewModel;

        /// <summary>
        /// Product id and module name of the iOS purchase in progress. Set before paying, and reset
        /// to (null, null) only after a successful purchase of a module not yet bought for the
        /// user.
        /// </summary>
        private (string, string) InAppPaymentInfo;

        public ManageSubscriptionPage()
        {
            InitializeComponent();           
            InitializeLayout();

            // Refresh is started without being awaited, so the constructor returns while the
            // modules are still loading.
            BindingContext = ViewModel = new ManageSubscriptionViewModel();

            Refresh();
        }
        
        private void OpenTerms_Tapped(object sender, EventArgs e)
        {
            MessageBoxContentView.IsVisible = true;
            // The terms and privacy popups share MessageBoxContentView, and the OK handler only
            // hides that overlay again.
            MessageBoxContentView.Content = PopupView.ShowCustomAlertScroll(
                Language.GetStringByKey("MEX_AlertTitle"),
                Language.GetStringByKey("PAYMENT_TERMS_DESC"),
                Language.GetStringByKey("MEX_AlertConfirmOK"),
                new EventHandler((object senderr, EventArgs ee) =>
                {
                    MessageBoxContentView.IsVisible = false;
                }), Constants.LightBlue, Constants.White);
        }

        private void OpenPrivacy_Tapped(object sender, EventArgs e)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlertScroll(
                Language.GetStringByKey("MEX_AlertTitle"),
                Language.GetStringByKey("PRIVACY_Message_Conditions"),
                Language.GetStringByKey("MEX_AlertConfirmOK"),
                new EventHandler((object senderr, EventArgs ee) =>
                {
                    MessageBoxContentView.IsVisible = false;
                }), Constants.LightBlue, Constants.White);
        }

        private async Task<bool> CheckModuleEnabled_IOS(string productId)
        {
            bool _isPremiumModuleEnabled = false;

            InAppBillingHelper billingHelper = new InAppBillingHelper();

            // The result is true only when the helper reports the subscription for productId.
            if (await billingHelper.Check_IOS_Subscription(productId))
            {
                _isPremiumModuleEnabled = true;
            }

            return _isPremiumModuleEnabled;
        }

        private async void Refresh()
        {
            LoaderView.IsVisible = true;

            // App.ActiveModules is shared state, and BuyModule_IOS looks the module up there by
            // name, so a purchase finds nothing until this has loaded.
            App.ActiveModules = await ViewModel.GetActiveModule();

            ViewModel.AppModules = new System.Collections.ObjectModel.ObservableCollection<AppModule>(App.ActiveModules);

            LoaderView.IsVisible = false;
        }

        /// <summary>
        /// The panel opens even if the sender or its BindingContext is not an AppModule, and in
        /// that case the previous selection is kept.
        /// </summary>
        private void Subscribe_Tapped(object sender, EventArgs e)
        {
            SubscribeContentView.IsVisible = true;

            var frame = sender as View;

            if (frame != null)
            {
                var module = frame.BindingContext as AppModule;

                if (module != null)
                {
                    ViewModel.AppModuleSelected = module;
                }
            }
        }

        /// <summary>
        /// Hides the panel but leaves AppModuleSelected as it was.
        /// </summary>
        private void CloseSubscripePanel_Clicked(object sender, EventArgs e)
        {
            SubscribeContentView.IsVisible = false;
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private async Task<bool> BuyModule_IOS(string module)
        {
            string productId = "";

            // Maps the module key to an iOS product id, for example CYBERBULLYING to Cyber and
            // SAFENET_PREMIUM to Seguimi. Any other name leaves productId empty.
            if (module == AppModule.AppModuleKey.CYBERBULLYING.ToString())
            {
                productId = AppModule.AppModuleIOSKey.Cyber.ToString();
            }

            if (module == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())
            {
                productId = AppModule.AppModuleIOSKey.Seguimi.ToString();
            }

            InAppPaymentInfo = (productId, module);

            LoaderView.IsVisible = true;

            bool result = false;

            InAppBillingHelper billingHelper = new InAppBillingHelper();

            // If ActiveModules is null or no module has this name, no purchase is attempted.
            var _module = App.ActiveModules?.FirstOrDefault(x => x.Name == module);

            if (_module != null)
            {
                var payResult = await billingHelper.PurchaseItem(productId, _module.ID);

                // The panel closes only when payment succeeds and the module was not already
                // bought for the user. Otherwise only the loader is hidden.
                if (payResult && !_module.BuyedForUser)
                {
                    InAppPaymentInfo = (null, null);

                    SubscribeContentView.IsVisible = false;

                    LoaderView.IsVisible = false;
                }
                else
                {
                    LoaderView.IsVisible = false;
                }
            }

            // Hides the loader on every path, including when the module is not found.
            LoaderView.IsVisible = false;

            return result;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On iOS the reload is tied to App.OnResumeHandler instead of to each appearance.
            // OnDisappearing removes the handler so a page that is not visible is not refreshed.
            if (Device.RuntimePlatform == "iOS")
            {
                App.OnResumeHandler += AfterResume;
            }
            else
            {
                AfterResume();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == "iOS")
            {
                App.OnResumeHandler -= AfterResume;
            }
        }

        protected async void AfterResume()
        {
            // Hiding the panel is posted to the main thread. Refresh then starts without waiting
            // for that to run.
            Device.BeginInvokeOnMainThread(() =>
            {
                SubscribeContentView.IsVisible = false;
            });

            Refresh();
        }

        private async void Subscribe_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await BuyModule_IOS(ViewModel.AppModuleSelected.Name);
            }
            else
            {
                if (ViewModel.AppModuleSelected != null)
                {
                    // Passing false requests a plain subscription, while StartTrial_Clicked passes
                    // true. The web page gets the module's price, its currency and the same flag.
                    string _url = await ViewModel.SubscribeToModule(ViewModel.AppModuleSelected.ID, false);

                    await Navigation.PushModalAsync(new SubscribeWebViewPage(_url, ViewModel.AppModuleSelected.UnitAmountDecimal, ViewModel.AppModuleSelected.Currency, false));
                }
            }
        }

        private async void StartTrial_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                await BuyModule_IOS(ViewModel.AppModuleSelected.Name);
            }
            else
            {
                if (ViewModel.AppModuleSelected != null)
                {
                    string _url = await ViewModel.SubscribeToModule(ViewModel.AppModuleSelected.ID, true);

                    await Navigation.PushModalAsync(new SubscribeWebViewPage(_url, ViewModel.AppModuleSelected.UnitAmountDecimal, ViewModel.AppModuleSelected.Currency, true));
                }
            }
        }

        private async void Unsubscrbe_Tapped(object sender, EventArgs e)
        {
            var frame = sender as View;
                       
            if (frame != null)
            {
                var module = frame.BindingContext as AppModule;

                if (module != null)
                {
                    // The module list reloads only when the view model reports that the
                    // unsubscribe succeeded.
                    var unsubscribeSuccess = await ViewModel.UnsubscribeToSubscription(module.ID);

                    if (unsubscribeSuccess)
                    {
                        Refresh();
                    }
                }
            }
        }
    }
}
