using System;
using System.Linq;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Sign-in with the phone number: the prefix and number first, then the code the server
    /// sends by SMS.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseContentPage
    {
        bool userInfoLoaded;

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = this;
            App.CurrentPage = Constants.PageType.LOGIN;

            pickerPrefix.ItemsSource = App.AllPhonePrefixes;
            // The prefix of the app's language is offered first.
            var lang = Settings.LanguageDesc ?? "";
            var prefix = App.AllPhonePrefixes?.FirstOrDefault(x => !string.IsNullOrEmpty(x.LangCode) && lang.StartsWith(x.LangCode, StringComparison.OrdinalIgnoreCase))
                         ?? App.AllPhonePrefixes?.FirstOrDefault();
            if (prefix != null)
                pickerPrefix.SelectedIndex = App.AllPhonePrefixes.IndexOf(prefix);

            // A code was already sent to this number (the app was closed while waiting for it).
            if (!Settings.IsLoggedIn && Settings.LoginAction == "SMS" && !string.IsNullOrEmpty(Settings.TelephoneNumber))
                ShowCodeStep();
        }

        void ShowCodeStep()
        {
            App.CurrentPage = Constants.PageType.LOGINSTEP1;
            lblCodeSent.Text = Language.GetStringByKey("LOGIN_CodeSent") + " " + Settings.TelephoneNumber;
            entryCode.Text = string.Empty;
            lblErrorCode.IsVisible = false;
            stackPhone.IsVisible = false;
            stackCode.IsVisible = true;
        }

        private async void BtnSendPhone_Clicked(object sender, EventArgs e)
        {
            var prefix = pickerPrefix.SelectedItem as PhonePrefix;
            var number = (entryPhone.Text ?? "").Trim();
            if (prefix == null || number == "")
            {
                lblErrorPhone.IsVisible = true;
                return;
            }
            lblErrorPhone.IsVisible = false;
            var phoneNumber = prefix.FullPrefix + number;

            LoaderView.IsVisible = true;
            using var service = new RestService();
            var response = await service.RegisterUserByPhone(phoneNumber);
            LoaderView.IsVisible = false;

            if (response.Error || response.DataObject == null)
            {
                lblErrorPhone.IsVisible = true;
                return;
            }
            Settings.TelephoneNumber = phoneNumber;
            Settings.UserLoggedIn = response.DataObject;
            // Reading IsLoggedIn sets LoginAction ("SMS" while the code is pending) and blocks a
            // deleted user.
            if (!Settings.IsLoggedIn && Settings.LoginAction == "SMS")
                ShowCodeStep();
        }

        private async void BtnVerifyCode_Clicked(object sender, EventArgs e)
        {
            var code = (entryCode.Text ?? "").Trim();
            LoaderView.IsVisible = true;
            using var service = new RestService();
            var response = await service.VerifyPhoneCode(Settings.TelephoneNumber, code);

            if (response.Error || response.DataObject == null)
            {
                LoaderView.IsVisible = false;
                lblErrorCode.IsVisible = true;
                return;
            }
            lblErrorCode.IsVisible = false;
            Settings.UserLoggedIn = response.DataObject;
            Settings.TokenLogin = response.DataObject.TokenLogin;
            if (!Settings.IsLoggedIn)
            {
                LoaderView.IsVisible = false;
                return;
            }
            // Registers the push token for the user who just signed in.
            PushHelper.Shared.Settings_PushTokenDidChange(true);
            // The user's settings and consents, loaded as the splash loads them on each start.
            await App.CheckUserInfoStartUp();

            // Then on as the splash page does for a signed-in user.
            if (!Settings.PersonalInfoAlreadySet && await UserAddressIsNeeded())
            {
                LoaderView.IsVisible = false;
                App.DoUserAddress(false);
            }
            else
            {
                // As on the splash page, a profile that could not be read leaves the flag unset.
                if (userInfoLoaded)
                {
                    Settings.PersonalInfoAlreadySet = true;
                }
                LoaderView.IsVisible = false;
                App.DoHome();
            }
        }

        private void BtnChangeNumber_Clicked(object sender, EventArgs e)
        {
            App.CurrentPage = Constants.PageType.LOGIN;
            stackCode.IsVisible = false;
            stackPhone.IsVisible = true;
        }

        /// <summary>
        /// True when the user's profile has no address or no e-mail yet.
        /// </summary>
        async Task<bool> UserAddressIsNeeded()
        {
            userInfoLoaded = false;
            using (var service = new ApiService())
            {
                var response = await service.GetInfoUser();
                if (response != null && response.IsValid && response.Data != null)
                {
                    userInfoLoaded = true;
                    return string.IsNullOrEmpty(response.Data.Address) || string.IsNullOrEmpty(response.Data.Email);
                }
            }
            return false;
        }
    }
}
