using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// Username, name, e-mail and address (with place suggestions) of the user, asked once after
    /// sign-up and editable from the profile.
    /// </summary>
    public class UserAddressViewModel : BaseViewModel
    {
        bool fromRegistration;
        public bool FromRegistration
        {
            get { return fromRegistration; }
            set { SetPropertyChanged(ref fromRegistration, value); }
        }

        bool fromProfile;
        public bool FromProfile
        {
            get { return fromProfile; }
            set { SetPropertyChanged(ref fromProfile, value); }
        }

        public string TitlePage => Language.GetStringByKey("Lbl_Profile_Modify");

        /// <summary>
        /// Country of the current position; place suggestions are searched in it first.
        /// </summary>
        public string InitialCountryCode { get; set; }

        public AppUser UserFromApi { get; set; }

        string username = "";
        public string Username
        {
            get { return username; }
            set { SetPropertyChanged(ref username, value ?? ""); }
        }

        string name;
        public string Name
        {
            get { return name; }
            set { SetPropertyChanged(ref name, value); }
        }

        string surname;
        public string Surname
        {
            get { return surname; }
            set { SetPropertyChanged(ref surname, value); }
        }

        string email = "";
        public string Email
        {
            get { return email; }
            set { SetPropertyChanged(ref email, value ?? ""); }
        }

        string address = "";
        public string Address
        {
            get { return address; }
            set { SetPropertyChanged(ref address, value ?? ""); }
        }

        /// <summary>
        /// The suggestion the user chose; equal to Address while the text is unchanged.
        /// </summary>
        public string SelectedAddress { get; set; } = "";

        ObservableCollection<AddressInfo> addresses = new ObservableCollection<AddressInfo>();
        public ObservableCollection<AddressInfo> Addresses
        {
            get { return addresses; }
            set { SetPropertyChanged(ref addresses, value); }
        }

        bool addressesIsVisible;
        public bool AddressesIsVisible
        {
            get { return addressesIsVisible; }
            set { SetPropertyChanged(ref addressesIsVisible, value); }
        }

        bool newsLetterFlagEnabled;
        public bool NewsLetterFlagEnabled
        {
            get { return newsLetterFlagEnabled; }
            set { SetPropertyChanged(ref newsLetterFlagEnabled, value); }
        }

        public DateTime? FlagNewsLetter { get; set; }

        // Parts of the chosen address, from the place details.
        string shortName, areaLevel1, areaLevel2, areaLevel3, locality, neighborhood, country;

        /// <summary>
        /// A valid e-mail and an address chosen from the suggestions; from the profile also a
        /// username.
        /// </summary>
        public bool BtnIsEnabled =>
            !string.IsNullOrEmpty(Email) && IsValidEmail() &&
            !string.IsNullOrEmpty(Address) && Address == SelectedAddress &&
            (!FromProfile || !string.IsNullOrEmpty(Username));

        public bool IsValidEmail()
        {
            return Regex.IsMatch(Email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// Fills the form with what the server has for the user.
        /// </summary>
        public async Task GetInfoUser()
        {
            IsBusy = true;
            using var api = new ApiService();
            var response = await api.GetInfoUser();
            IsBusy = false;
            if (response == null || !response.IsValid || response.Data == null)
                return;
            UserFromApi = response.Data;
            Username = UserFromApi.UserName;
            Name = UserFromApi.Name;
            Surname = UserFromApi.Surname;
            Email = UserFromApi.Email;
            // SelectedAddress first, so the Entry's TextChanged does not search the loaded address.
            SelectedAddress = UserFromApi.Address ?? "";
            Address = UserFromApi.Address;
            FlagNewsLetter = UserFromApi.FlagNewsletter;
            NewsLetterFlagEnabled = FlagNewsLetter != null;
            SetPropertyChanged("BtnIsEnabled");
        }

        public async Task GetPlacesPredictionsAsync()
        {
            var text = Address;
            using var api = new ApiService();
            var response = await api.GetPlacesPredictions(text, InitialCountryCode ?? "");
            // A reply for text the user has since changed is dropped.
            if (text != Address || response == null || !response.IsValid || response.Data?.Predictions == null)
                return;
            var list = response.Data.Predictions.Select(x => new AddressInfo() { PlaceId = x.PlaceId, Address = x.Description }).ToList();
            if (list.Any())
                list.Last().IsLast = true;
            Addresses = new ObservableCollection<AddressInfo>(list);
            AddressesIsVisible = list.Any();
        }

        public void ClearAddressFields()
        {
            shortName = areaLevel1 = areaLevel2 = areaLevel3 = locality = neighborhood = country = null;
        }

        /// <summary>
        /// Takes the parts of the chosen place (region, province, town, country...).
        /// </summary>
        public async Task GetInfoByPlaceId(string placeId)
        {
            using var api = new ApiService();
            var response = await api.GetPlaceDetails(placeId);
            var components = response?.Data?.Result?.AddressComponents;
            if (response == null || !response.IsValid || components == null)
                return;
            string Part(string type, bool shortValue = false)
            {
                var c = components.FirstOrDefault(x => x.Types != null && x.Types.Contains(type));
                return shortValue ? c?.ShortName : c?.LongName;
            }
            shortName = Part("route", true);
            areaLevel1 = Part("administrative_area_level_1");
            areaLevel2 = Part("administrative_area_level_2");
            areaLevel3 = Part("administrative_area_level_3");
            locality = Part("locality");
            neighborhood = Part("neighborhood");
            country = Part("country");
        }

        /// <summary>
        /// Saves e-mail, address and newsletter choice at the end of sign-up.
        /// </summary>
        public async Task<bool> SetAddressInformations()
        {
            IsBusy = true;
            using var api = new ApiService();
            var request = new ServiceRequest_UserPostSetAddressEmailUser_IN()
            {
                Address = Address,
                ShortName = shortName,
                Administrative_area_level_1 = areaLevel1,
                Administrative_area_level_2 = areaLevel2,
                Administrative_area_level_3 = areaLevel3,
                Locality = locality,
                Neighborhood = neighborhood,
                Country = country,
                Email = Email,
                FlagNewsletter = FlagNewsLetter
            };
            var response = await api.SetAddressEmailUser(request);
            IsBusy = false;
            if (response == null || !response.IsValid)
                return false;
            if (response.Data != null)
                UserFromApi = response.Data;
            // The stored user keeps the e-mail just set (the profile's mail switch reads it).
            var user = Settings.UserLoggedIn;
            if (user != null) { user.Email = Email; Settings.UserLoggedIn = user; }
            return true;
        }

        /// <summary>
        /// Redeems the invitation code the app was opened with; it is used once.
        /// </summary>
        public async Task UseInvitationCode()
        {
            using var api = new ApiService();
            var response = await api.UseInvitationCode(Settings.InvitationCode);
            if (response != null && response.IsValid)
                Settings.InvitationCode = string.Empty;
        }

        public async Task<bool> CheckUserNameUnique()
        {
            using var api = new ApiService();
            var response = await api.CheckUserNameUnique(Username);
            return response != null && response.IsValid && response.Data;
        }

        /// <summary>
        /// Saves every field of the form from the profile.
        /// </summary>
        public async Task UpdateUserProfile()
        {
            IsBusy = true;
            using var api = new ApiService();
            var request = new UserPostSetInfoUser_IN()
            {
                Address = Address,
                ShortName = shortName,
                Administrative_area_level_1 = areaLevel1,
                Administrative_area_level_2 = areaLevel2,
                Administrative_area_level_3 = areaLevel3,
                Locality = locality,
                Neighborhood = neighborhood,
                Country = country,
                Email = Email,
                Name = Name,
                Surname = Surname,
                Username = Username,
                FlagNewsletter = FlagNewsLetter
            };
            var response = await api.SetInfoUser(request);
            if (response != null && response.IsValid && response.Data != null)
                UserFromApi = response.Data;
            IsBusy = false;
        }
    }
}
