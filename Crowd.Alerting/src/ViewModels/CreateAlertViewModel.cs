/*
 * Backs the alert-creation screen: it builds grouped category lists for the picker, holds the
 * user's choices (category, photo, vehicles, extra info) as bindable properties, and sends the
 * finished alert to the server. GetAlertCategories either reuses a cached category result or asks
 * the API for a new one. The cache is used only when it was stored for the same last valid
 * latitude and longitude. Either way LoadCategoryInView turns the result into CategoryList and
 * AllCategoryInfo. InsertNewAlertItem reverse-geocodes the position first, so the server receives
 * address parts alongside the coordinates.
 */
namespace Crowd.Alerting.ViewModels
{
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Request;
    using Crowd.Alerting.Services;
    using MvvmHelpers;
    using Plugin.Connectivity;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using Plugin.Settings;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class CreateAlertViewModel : BaseViewModel
    {
        /// <summary>
        /// Category groups shown in the picker; LoadCategoryInView replaces the whole collection
        /// rather than editing it.
        /// </summary>
        private ObservableCollection<AlertCategoryGroup> categoryList = new ObservableCollection<AlertCategoryGroup>();

        /// <summary>
        /// Its contents decide ViewUserVeicholSelect.
        /// </summary>
        private ObservableCollection<UserVehicle> userVehicles = new ObservableCollection<UserVehicle>();

        private AlertCategory alertCategorySelected;

        private string seletedPhoto;

        private bool photoFromCamera;

        private bool stolenCategory;

        private bool enableInsert;

        /// <summary>
        /// Starts true, so the load-more control is visible until something turns it off.
        /// </summary>
        private bool viewLoadMore = true;

        /// <summary>
        /// Its contents decide ViewAdditionalInfoPanel.
        /// </summary>
        private List<AdditionalInfo> additionalInfos = new List<AdditionalInfo>();

        private List<AlertAdditionalInfoCustom> additionalInfoValues = new List<AlertAdditionalInfoCustom>();

        private FormattedString emergencyNumberLbl;

        private string lblCurrentPosition;

        private string lblCustomMSGAlert;

        public ObservableCollection<AlertCategoryGroup> CategoryList
        {
            get
            {
                return this.categoryList;
            }

            set
            {
                this.SetPropertyChanged(ref this.categoryList, value);
            }
        }

        public ObservableCollection<UserVehicle> UserVehicles
        {
            get
            {
                return this.userVehicles;
            }

            set
            {
                this.SetPropertyChanged(ref this.userVehicles, value);
            }
        }

        /// <summary>
        /// True once UserVehicles holds at least one vehicle. It has no setter and is computed on
        /// each read, so the view sees a change only when it re-reads the property, for example
        /// after ReBindModel.
        /// </summary>
        public bool ViewUserVeicholSelect
        {
            get
            {
                return this.userVehicles.Any();
            }
        }

        public AlertCategory AlertCategorySelected
        {
            get
            {
                return this.alertCategorySelected;
            }

            set
            {
                this.SetPropertyChanged(ref this.alertCategorySelected, value);
            }
        }

        public string SeletedPhoto
        {
            get
            {
                return this.seletedPhoto;
            }

            set
            {
                this.SetPropertyChanged(ref this.seletedPhoto, value);
            }
        }

        public bool PhotoFromCamera
        {
            get
            {
                return this.photoFromCamera;
            }

            set
            {
                this.SetPropertyChanged(ref this.photoFromCamera, value);
            }
        }

        /// <summary>
        /// Null and empty string both count as no photo, so clearing SeletedPhoto with either hides
        /// the preview once the view re-reads this property.
        /// </summary>
        public bool ViewPickedPhoto
        {
            get
            {
                return !string.IsNullOrEmpty(this.SeletedPhoto);
            }
        }

        public bool StolenCategory
        {
            get
            {
                return this.stolenCategory;
            }

            set
            {
                this.SetPropertyChanged(ref this.stolenCategory, value);
            }
        }

        public bool EnableInsert
        {
            get
            {
                return this.enableInsert;
            }

            set
            {
                this.SetPropertyChanged(ref this.enableInsert, value);
            }
        }
        /// <summary>
        /// Asks the REST service about the given alert id and returns its payload, or null when the
        /// response reports an error; the service is disposed on both paths.
        /// </summary>
        public async Task<ServiceResponse_CheckCloseOnAlertCreation> CheckCloseOnAlertCreation(string IDAlert)
        {
            using (RestService rest = new RestService())
            {
                var response = await rest.CheckCloseOnAlertCreation(IDAlert);
                if (!response.Error)
                {
                    return response.DataObject;
                }

            }
            return null;
        }

        public bool CanSelectSubCategory
        {
            get
            {
                // The null-conditional makes a missing selection give false instead of throwing,
                // and comparing with true turns the nullable result into a plain bool.
                return this.AlertCategorySelected?.SubCategories.Any() == true;
            }
        }

        /// <summary>
        /// Passes the given name to SetPropertyChanged so bound controls re-read it; this is how
        /// the computed, setter-less properties here get refreshed.
        /// </summary>
        public void ReBindModel(string obj = "")
        {
            this.SetPropertyChanged(obj);
        }

        public FormattedString EmergencyNumberLbl
        {
            get
            {
                return this.emergencyNumberLbl;
            }

            set
            {
                this.SetPropertyChanged(ref this.emergencyNumberLbl, value);
            }
        }

        public string LblCurrentPosition
        {
            get
            {
                return this.lblCurrentPosition;
            }

            set
            {
                this.SetPropertyChanged(ref this.lblCurrentPosition, value);
            }
        }

        public string LblCustomMSGAlert
        {
            get
            {
                return this.lblCustomMSGAlert;
            }

            set
            {
                this.SetPropertyChanged(ref this.lblCustomMSGAlert, value);
            }
        }

        /// <summary>
        /// BackCommand invokes this delegate directly, so it must be assigned before the command
        /// can run.
        /// </summary>
        public VoidEventHandler BackPage;

        public bool ViewLoadMore
        {
            get
            {
                return this.viewLoadMore;

            }
            set
            {
                this.SetPropertyChanged(ref this.viewLoadMore, value);

            }
        }

        /// <summary>
        /// A new Command is created on every read of this property; each one only forwards to
        /// BackPage.
        /// </summary>
        public System.Windows.Input.ICommand BackCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    this.BackPage.Invoke();
                });
            }
        }

        public List<AdditionalInfo> AdditionalInfo
        {
            get => this.additionalInfos;
            set => this.SetPropertyChanged(ref this.additionalInfos, value);
        }

        public List<AlertAdditionalInfoCustom> AdditionalInfoValues
        {
            get => this.additionalInfoValues;
            set => this.SetPropertyChanged(ref this.additionalInfoValues, value);
        }

        public bool ViewAdditionalInfoPanel
        {
            get => this.AdditionalInfo.Any();
        }

        /// <summary>
        /// Flat list of every category from the last load, filled by LoadCategoryInView alongside
        /// the grouped CategoryList.
        /// </summary>
        public List<AlertCategoryMin> AllCategoryInfo { get; set; }

        /// <summary>
        /// Turns one server category result into view state. LblCustomMSGAlert is always copied,
        /// but EmergencyNumberLbl is rebuilt only for a non-empty message, so an empty message
        /// leaves the previous formatted label in place.
        /// </summary>
        private void LoadCategoryInView(AlertCategoryGetAll_OUT ret)
        {
            this.LblCustomMSGAlert = ret.LblCustomMSGAlert;
            if (!string.IsNullOrEmpty(ret.LblCustomMSGAlert))
            {
                this.EmergencyNumberLbl = Language.GetFormattedStringByString(ret.LblCustomMSGAlert);
            }

            ObservableCollection<AlertCategoryGroup> categories = new ObservableCollection<AlertCategoryGroup>();
            // With a certified user the personal group is titled with the custom-category text
            // plus that user's group name; otherwise the generic personal-categories text is used.
            string TitlePersonalCategories = (App.CertifiedUser != null ?
                                                    Language.GetStringByKey("CustomCategory_Title") + " " + App.CertifiedUser.GroupCertfiedName :
                                                    Language.GetStringByKey("MEX_PersonalCategories"));

            List<AlertCategoryMin> allCategoryInfo = new List<AlertCategoryMin>();

            // Union merges the server lists and drops entries that are equal under
            // AlertCategoryMin's default equality. Each source that is null is treated as empty.
            // Starting from an empty list lets every source carry its own null guard.
            this.AllCategoryInfo = allCategoryInfo
                .Union(ret.SecureCategoryList ?? Enumerable.Empty<AlertCategoryMin>())
                .Union(ret.PersonalCategoryList ?? Enumerable.Empty<AlertCategoryMin>())
                .Union(ret.EventsCategoryList ?? Enumerable.Empty<AlertCategoryMin>())
                .Union(ret.TerritorialCategoryList ?? Enumerable.Empty<AlertCategoryMin>())
                .Union(ret.ModuleCategories?.SelectMany(x => x.Categories) ?? Enumerable.Empty<AlertCategoryMin>())
                .ToList();

            // Each list keeps the full AlertCategory objects from App.Categories whose ID matches,
            // as a string, an ID in one server list. For example, a secure list with IDs 3 and 7
            // selects the entries whose ID is "3" and "7". A null server list matches nothing
            // because the comparison with true fails. Results follow App.Categories order, not the
            // server's.
            List<AlertCategory> list2 = App.Categories.Where(j => ret.SecureCategoryList?.Select(x => x.ID.ToString()).ToList().Contains(j.ID) == true).ToList();
            List<AlertCategory> list3 = App.Categories.Where(j => ret.TerritorialCategoryList?.Select(x => x.ID.ToString()).ToList().Contains(j.ID) == true).ToList();
            List<AlertCategory> list4 = App.Categories.Where(j => ret.PersonalCategoryList?.Select(x => x.ID.ToString()).ToList().Contains(j.ID) == true).ToList();
            List<AlertCategory> list5 = App.Categories.Where(j => ret.EventsCategoryList?.Select(x => x.ID.ToString()).ToList().Contains(j.ID) == true).ToList();

            // ModuleCategories may be missing, as in the Union above; then no module groups are
            // added.
            foreach (var item in ret.ModuleCategories ?? Enumerable.Empty<AlertModuleCategory>())
            {
                // Each module gets its own group, titled by the localization key "MC_" plus the
                // module title. A module whose Categories is null still gets a group, with no
                // entries.
                List<AlertCategory> temp = App.Categories.Where(j => item.Categories?.Select(x => x.ID.ToString()).ToList().Contains(j.ID) == true).ToList();
                categories.Add(new AlertCategoryGroup(Language.GetStringByKey("MC_" + item.Title), temp));
            }

            // The resulting group order is modules, events, personal, common (secure list), then
            // territorial. Each non-module group is added only when it has at least one category.
            if (list5 != null && list5.Any())
            {
                categories.Add(new AlertCategoryGroup(Language.GetStringByKey("CustomCategory_Title") + " " + ret.EventTitle, list5));
            }

            if (list4 != null && list4.Any())
            {
                categories.Add(new AlertCategoryGroup(TitlePersonalCategories, list4));
            }

            if (list2 != null && list2.Any())
            {
                categories.Add(new AlertCategoryGroup(Language.GetStringByKey("MEX_CommonCategories"), list2));
            }

            if (list3 != null && list3.Any())
            {
                categories.Add(new AlertCategoryGroup(Language.GetStringByKey("MEX_TerritorialCategories"), list3));
            }

            // The collection is filled before assignment, so the view receives one replacement
            // instead of a notice per group.
            this.CategoryList = categories;
        }

        /// <summary>
        /// The cache is used only when all three tuple parts are set and the stored coordinates
        /// equal the last valid ones exactly. For example, a cache stored at (45.1, 9.2) misses
        /// when the current position is (45.1, 9.3), and the API is called again.
        /// </summary>
        public async Task GetAlertCategories()
        {
            if (App.CategoriesGetAllMemory.Item1 != null
               && App.CategoriesGetAllMemory.Item2 != null
               && App.CategoriesGetAllMemory.Item3 != null
               && App.CategoriesGetAllMemory.Item1.Value == Settings.LastValidLatitude
               && App.CategoriesGetAllMemory.Item2.Value == Settings.LastValidLongitude)
            {
                this.LoadCategoryInView(App.CategoriesGetAllMemory.Item3);
                return;
            }

            // Chiamata al servizio per recichiare le categorie di allerta
            using (ApiService api = new ApiService())
            {
                var response = await api.GetAllAlertCategory();

                // Only a valid response with data updates the view and the cache; otherwise
                // CategoryList keeps whatever it held before.
                if (response != null && response.Data != null && response.IsValid)
                {
                    
                    this.LoadCategoryInView(response.Data);
                    // The result is stored with the coordinates it was loaded for, so the next
                    // call at the same position skips the request.
                    App.CategoriesGetAllMemory = (Settings.LastValidLatitude, Settings.LastValidLongitude, response.Data);
                }
            }
        }

        /// <summary>
        /// Chiamata al servizio per aggiungere un nuovo alert.
        /// </summary>
        /// <param name="ID">L'id dell'alert.</param>
        /// <param name="IDUser">L'id dell'utente.</param>
        /// <param name="IDAlertCategory">L'id della categoria dell'alert.</param>
        /// <param name="IDAlertSubCategory">L'id della sotto-categoria dell'alert.</param>
        /// <param name="Longitude">la longitudine nella posizione corrente dell'alert.</param>
        /// <param name="Latitude">la latitudine nella posizione corrente dell'alert.</param>
        /// <param name="Description">la descrizione dell'alert.</param>
        /// <param name="Address">l'indirizzo dell'alert.</param>
        /// <param name="PHOTO">la foto dell'alert in base64.</param>
        /// <param name="fromPhoneWithDev">including test alert.</param>
        /// <returns>un task (alert id).</returns>
        public async Task<string> InsertNewAlertItem(string ID, string IDUser, string IDAlertCategory, string IDAlertSubCategory, double Longitude, double Latitude, string Description, string Address, string PHOTO, List<AlertAdditionalInfoCustom> additionalInfo, bool fromPhoneWithDev = false, string relatedVehicleId = "", bool photoFromCamera = false)
        {
            // Reverse-geocodes the coordinates and sends the first address found as structured
            // parts next to the free-text Address. When no address comes back, an address request
            // with no fields set is sent. An empty string, not null, is returned when the server
            // reports an error.
            using (RestService rest = new RestService())
            {
                ServiceRequest_AddressGeoloc addressServiceRequest = new ServiceRequest_AddressGeoloc();

                Plugin.Geolocator.Abstractions.Address address = (await CrossGeolocator.Current.GetAddressesForPositionAsync(new Position(Latitude, Longitude)))?.FirstOrDefault();

                if (address != null)
                {
                    addressServiceRequest.AdminArea = address.AdminArea;
                    addressServiceRequest.CountryCode = address.CountryCode;
                    addressServiceRequest.CountryName = address.CountryName;
                    addressServiceRequest.FeatureName = address.FeatureName;
                    addressServiceRequest.PostalCode = address.PostalCode;
                    addressServiceRequest.SubLocality = address.SubLocality;
                    addressServiceRequest.Thoroughfare = address.Thoroughfare;
                    addressServiceRequest.SubThoroughfare = address.SubThoroughfare;
                    addressServiceRequest.Locality = address.Locality;
                    addressServiceRequest.SubAdminArea = address.SubAdminArea;
                }

                var response = await rest.InsertNewAlertItem(ID, IDUser, IDAlertCategory, IDAlertSubCategory, Longitude, Latitude, Description, Address, PHOTO, addressServiceRequest, additionalInfo, fromPhoneWithDev, relatedVehicleId, photoFromCamera);

                if (!response.Error)
                {
                    return response.DataObject;
                }

            }

            return "";
        }
    }
}
