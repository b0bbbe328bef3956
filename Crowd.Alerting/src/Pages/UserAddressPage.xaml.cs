/*
 * Collects a user's personal details and address, both at the end of registration and from the
 * profile. The constructor builds the view model, records which flow opened the page and starts
 * location tracking on the shared App.ServiceLocation. While the page shows, each usable location
 * update is reverse-geocoded to preset the view model's country code. Text changes toggle error
 * labels and re-raise BtnIsEnabled, and address text of three or more characters asks for place
 * predictions, one of which can be tapped to load its details. One button finishes registration
 * and goes home; the other checks the username and saves the profile.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAddressPage : BaseContentPage
    {
        /// <summary>
        /// Serves as both the BindingContext and the source of truth for the handlers, which read
        /// what was typed from its properties rather than from the controls.
        /// </summary>
        private UserAddressViewModel ViewModel;
        public UserAddressPage(bool fromProfile, bool fromRegistration)
        {
            InitializeComponent();
            // Address rows come from LoadAddressItemTemplate; SelectAddress_Tapped only acts when
            // the tapped sender is a Grid whose BindingContext is an AddressInfo, so the template
            // must keep that shape.
            BindableLayout.SetItemTemplate(lstAddresses, new DataTemplate(LoadAddressItemTemplate));
            BindingContext = ViewModel = new UserAddressViewModel();
            ViewModel.FromRegistration = fromRegistration;
            ViewModel.FromProfile = fromProfile;
            // Tracking starts at construction, so the handler is already attached before the first
            // OnAppearing.
            StartStopTrackingOpendedApp();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.GetInfoUser();
            // Removing before adding keeps exactly one subscription: the constructor already
            // attached the handler, and OnAppearing runs again each time the page returns, so
            // without the removal every update would be handled twice.
            App.ServiceLocation.LocationUpdated -= Service_LocationUpdated;
            App.ServiceLocation.LocationUpdated += Service_LocationUpdated;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // After the first appearance, updates therefore reach this page only between
            // OnAppearing and OnDisappearing.
            App.ServiceLocation.LocationUpdated -= Service_LocationUpdated;
        }

        private void StartStopTrackingOpendedApp()
        {
            // Each construction replaces App.ServiceLocation with the instance DependencyService
            // returns, and the handler and StartStopTracking act on that new instance.
            App.ServiceLocation = DependencyService.Get<ILocationManager>();
            // The handler is attached to the shared App.ServiceLocation while the page shows and
            // detached when it disappears; tracking itself stays on for the other pages.
            App.ServiceLocation.LocationUpdated += Service_LocationUpdated;
            App.ServiceLocation.StartStopTracking(true);

        }

        private async void Service_LocationUpdated(object sender, LocationResult e)
        {
            // Any failure here, such as a failed geocoding call, just leaves InitialCountryCode as
            // it was.
            try
            {
                // A latitude of exactly 0.00 is treated as no fix: an update of (0, 12.5) is
                // skipped and the last valid coordinates stay in Settings.
                if (e != null && e.Latitude != 0.00)
                {
                    Settings.LastValidLatitude = e.Latitude;
                    Settings.LastValidLongitude = e.Longitude;
                    // The coordinates are stored first, then read back and passed as strings to
                    // the reverse geocoding call.
                    var GetAddressCountryCode = await GPSUtility.GetServicePositionAddressFromPos(Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "");
                    // Only a non-empty country code overwrites InitialCountryCode, so a lookup
                    // without one keeps the earlier value.
                    if (GetAddressCountryCode != null && !string.IsNullOrEmpty(GetAddressCountryCode.CountryCode))
                    {
                        ViewModel.InitialCountryCode = GetAddressCountryCode.CountryCode;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void EntryUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty username shows the error; BtnIsEnabled is then raised so the button state
            // is re-evaluated after every keystroke.
            if (ViewModel.Username != "")
            {
                lblErrorUsername.IsVisible = false;
            }
            else
            {
                lblErrorUsername.IsVisible = true;
            }
            ViewModel.SetPropertyChanged("BtnIsEnabled");
        
        }

        private void EntryEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The error shows when the email is empty or IsValidEmail rejects it.
            if (ViewModel.Email != "" && ViewModel.IsValidEmail())
            {
                lblErrorEmail.IsVisible = false;
            }
            else
            {
                lblErrorEmail.IsVisible = true;
            }
            ViewModel.SetPropertyChanged("BtnIsEnabled");
        }

        private void EntryAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
          // SelectAddress_Tapped sets Address and SelectedAddress to the same text, so equal
          // values mean the text came from a chosen prediction and no new search is started.
          if (ViewModel.SelectedAddress != ViewModel.Address)
            {
                // Example: "Via" (3 characters) starts a prediction search, while "Vi" hides the
                // list and clears SelectedAddress so the text no longer counts as chosen.
                if (ViewModel.Address.Length >= 3)
                {

                    // Not awaited, so BtnIsEnabled is raised before the predictions arrive.
                    ViewModel.GetPlacesPredictionsAsync();

                }
                else if (ViewModel.Address.Length < 3)
                {
                    ViewModel.AddressesIsVisible = false;
                    ViewModel.SelectedAddress = string.Empty;
                }
                ViewModel.SetPropertyChanged("BtnIsEnabled");
            }
        }

        private async void SelectAddress_Tapped(object sender, EventArgs e)
        {
            var grid_sender = sender as Grid;
            if (grid_sender != null)
            {
                var item = grid_sender.BindingContext as AddressInfo;
                if (item != null)
                {
                    // Get Information of selected place
                    ViewModel.ClearAddressFields();
                    ViewModel.Address = item.Address;
                    ViewModel.SelectedAddress = item.Address;
                    // Place details are awaited before the list is hidden and BtnIsEnabled is
                    // raised, so the button reflects the filled address fields.
                    await ViewModel.GetInfoByPlaceId(item.PlaceId);
                    ViewModel.AddressesIsVisible = false;
                    ViewModel.SetPropertyChanged("BtnIsEnabled");
                }

            }
        }

        private async void BtnProsegui_Clicked(object sender, EventArgs e)
        {

            // On false the error label appears and the user stays on the page; nothing below runs.
            if (await ViewModel.SetAddressInformations())
            {
                Settings.PersonalInfoAlreadySet = true;
                if (ViewModel.UserFromApi != null)
                {
                    // The completion event is sent only when UserFromApi is present, carrying its
                    // user name as content_name and its ID as value.
                    var data = new Dictionary<string, string>{
                        {"content_name",ViewModel.UserFromApi.UserName},
                        {"value",ViewModel.UserFromApi.ID.ToString() }
                    };
                    FacebookUtility.TraceFacebookPage(App.FacebookTrace.COMPLETEREGISTRATION, data, decimal.Zero);
                    Crowd.Alerting.Interface.IAnalyticsShared.LogEvent("UserAddressPage", "LASTSTEP_REGISTRATION", "COMPLETEREGISTRATION");
                }

                if (!String.IsNullOrEmpty(Settings.InvitationCode))
                {
                    // The invitation code is used on a background task that is not awaited, so
                    // App.DoHome runs at once and its outcome is not checked here.
                    _ = Task.Run(async () =>
                    {
                        await ViewModel.UseInvitationCode();
                    });
                    
                }
                App.DoHome();
            }
            else
            {
                lblErrorSend.IsVisible = true;
            }

        }


        private async void BtnSalva_Clicked(object sender, EventArgs e)
        {
            // The profile is saved only for a unique username; otherwise an error popup is shown
            // and nothing is updated.
            if (await ViewModel.CheckUserNameUnique())
            {
                await ViewModel.UpdateUserProfile();
                // The confirmation's OK hides the message box and pops this page.
                MessageBoxContentView.IsVisible = true;
                MessageBoxContentView.Content = PopupView.ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitle"),
                                                          Language.GetStringByKey("PROFILO_savedinformation"),
                                                          Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                          (senderr, ee) =>
                                                          {
                                                              MessageBoxContentView.IsVisible = false;
                                                              this.Navigation.PopAsync();
                                                          },
                                                          Constants.LightBlue,
                                                          Constants.White,
                                                          "");
            }
            else
            {
                ShowError(Language.GetStringByKey("PROFILO_utentenonunivoco"));
            }

        }


        /// <summary>
        /// Popups replace the content of MessageBoxContentView, so only one is shown at a time, and
        /// OK just hides the box.
        /// </summary>
        public void ShowError(string error)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitleError"),
                                                      error,
                                                      Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                      (senderr, ee) =>
                                                      {
                                                          MessageBoxContentView.IsVisible = false;
                                                      },
                                                      Constants.LightRed,
                                                      Constants.White,
                                                      "");
        }

        /// <summary>
        /// Uses the scrolling alert, which the condition links below rely on for their long texts.
        /// </summary>
        public void ShowMessaggeScroll(string message)
        {
            MessageBoxContentView.IsVisible = true;
            MessageBoxContentView.Content = PopupView.ShowCustomAlertScroll(Language.GetStringByKey("MEX_AlertTitle"),
                                                      message,
                                                      Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                      (senderr, ee) =>
                                                      {
                                                          MessageBoxContentView.IsVisible = false;
                                                      },
                                                      Constants.LightBlue,
                                                      Constants.White);
        }

        #region Conditions
        /// <summary>
        /// Shows the text stored under the privacy conditions key.
        /// </summary>
        private void InfoDate_Tapped(object sender, EventArgs e)
        {
            ShowMessaggeScroll(Language.GetStringByKey("PRIVACY_Message_Conditions"));
        }
        private void InfoTerms_Tapped(object sender, EventArgs e)
        {
            ShowMessaggeScroll(Language.GetStringByKey("DISCLAIMER_Message_Conditions"));
        }
        #endregion

        private void FlagNewsletter_Toggled(object sender, ToggledEventArgs e)
        {
            var item = sender as Switch;
            if (item != null)
            {
                // Switching on stores the current UTC time as the opt-in moment, switching off
                // clears it, and switching on again records a new time.
                ViewModel.FlagNewsLetter = item.IsToggled ? DateTime.UtcNow : (DateTime?)null;
            }
           
        }




    }
}
