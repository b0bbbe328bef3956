/*
 * Map-screen view model that wraps calls to the two backend clients, RestService and ApiService,
 * and turns their responses into models or plain results for the page. Most methods open a client
 * in a using block, await one backend request, and return the payload on success; on failure most
 * return null or false, while a few return the payload unchecked or an empty value. Alert and
 * subcategory results get base64 pin and category images from ImageComposer before they are
 * returned. GetOnboardingSteps and GetAllEvents write into static App properties instead of
 * returning data, and the bindable lists and detail properties notify through SetPropertyChanged.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
    public class MapViewModel : BaseViewModel
    {
        /// <summary>
        /// Both backing lists start empty rather than null, so a view bound to them sees an empty
        /// collection before anything is assigned.
        /// </summary>
        private List<SAFE_AlertConfirmation> listConfirmation = new List<SAFE_AlertConfirmation>();
        private List<SAFE_AlertConfirmation> listReject = new List<SAFE_AlertConfirmation>();
        public List<SAFE_AlertConfirmation> ListConfirmation
        {
            get { return this.listConfirmation; }
            set { SetPropertyChanged(ref this.listConfirmation, value); }
        }
        public List<SAFE_AlertConfirmation> ListReject
        {
            get { return this.listReject; }
            set { SetPropertyChanged(ref this.listReject, value); }
        }
        private List<TabOption> tabOptions;
        public List<TabOption> TabOptions
        {
            get { return this.tabOptions; }
            set { SetPropertyChanged(ref this.tabOptions, value); }
        }
        /// <summary>
        /// Exposed under the lowercase name listReport, so bindings must use that exact spelling.
        /// </summary>
        private List<SAFE_AlertReport> lstreport = new List<SAFE_AlertReport>();
        public List<SAFE_AlertReport> listReport
        {
            get { return this.lstreport; }
            set { SetPropertyChanged(ref this.lstreport, value); }
        }
        /// <summary>
        /// Starts as an empty detail object, not null; SAFE_GetAlertByID returns a detail without
        /// assigning it here, so callers set AlertDetail themselves.
        /// </summary>
        private SAFE_AlertDetail alertDetail = new SAFE_AlertDetail();
        public SAFE_AlertDetail AlertDetail
        {
            get { return this.alertDetail; }
            set { SetPropertyChanged(ref this.alertDetail, value); }
        }

        private ImageSource imgDetail;
        public ImageSource ImgDetail
        {
            get { return this.imgDetail; }
            set { SetPropertyChanged(ref this.imgDetail, value); }
        }

        /// <summary>
        /// Returns the areas for the user id, or null when the REST response flags Error, so
        /// callers must test for null rather than for an empty list.
        /// </summary>
        public async Task<List<UserArea>> GetUserArea(string iduser)
        {
            using (var service = new RestService())
            {
                var result = await service.GetUserArea(iduser);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes no coordinates and passes none to the request; an invalid response yields null.
        /// </summary>
        public async Task<PositionGetInfoFromPosition_OUT> GetGroupServiceAvailble()
        {
            using (var service = new ApiService())
            {
                var result = await service.GetInfoFromPosition();
                if (result.IsValid)
                {
                    return result.Data;
                }
            }
            return null;
        }


        /// <summary>
        /// Stores the steps in the static App.OnBoardingSteps instead of returning them; an invalid
        /// response leaves the previous value in place.
        /// </summary>
        public async Task GetOnboardingSteps()
        {
            using (var service = new ApiService())
            {
                var result = await service.GetAllOnboardingStep();
                if (result.IsValid)
                {
                    App.OnBoardingSteps = result.Data;
                }
            }
        }

        /// <summary>
        /// Copies each AlertMap from the response into a new Alert and attaches its four images.
        /// Returns the list on success, which is empty if the server sent no items, and null on
        /// error, so null and empty mean different things.
        /// </summary>
        public async Task<List<Alert>> GetAlertNearToMeINMAP(string IDUser, string lat, string lon, int km, string IDMyAlert)
        {
            var alerts = new List<Alert>();
            using (var service = new RestService())
            {
                // The radius goes to the service as text, e.g. km = 5 is sent as "5".
                var result = await service.GetAlertNearToMeINMAP(IDUser, lat, lon, km.ToString() ?? "", IDMyAlert);
                if (!result.Error)
                {
                    foreach (AlertMap item in result.DataObject)
                    {
                        Alert model = new Alert();
                        model.ID = item.ID;
                        model.IDUser = item.IDUser;
                        model.Longitude = item.Longitude;
                        model.Latitude = item.Latitude;
                        model.InsertDate = item.InsertDate;
                        model.Reliability = item.Reliability;
                        model.State = item.State;
                        model.IDRelatedVehicle = item.IDRelatedVehicle;
                        model.IDAlertCategory = item.IDAlertCategory;
                        model.IDAlertSubCategory = item.IDAlertSubCategory;
                        model.CategoryDescription = item.CategoryDescription;
                        model.SubCategoryDescription = item.SubCategoryDescription;
                        model.Address = item.Address;
                        // The full pin is requested with model.Active as its last argument, while
                        // the other three images always pass 0 and true. Category images are keyed
                        // by IDAlertCategory, and the subcategory image by IDAlertSubCategory.
                        model.PinImage64String_ImagePinPoint = ImageComposer.GetFromResources(item.IDAlertCategory, "CATEGORY_PIN", 9, model.Active);
                        model.PinImage64String_ImagePinPointSmall = ImageComposer.GetFromResources(item.IDAlertCategory, "CATEGORY_PINSMALL", 0, true);
                        model.PinImage64String_ImageCategory = ImageComposer.GetFromResources(item.IDAlertCategory, "CATEGORY_IMAGE", 0, true);
                        model.PinImage64String_ImageSubCategory = ImageComposer.GetFromResources(item.IDAlertSubCategory, "SUBCATEGORY", 0, true);
                        alerts.Add(model);
                    }
                    return alerts;
                }
            }
            return null;
        }

        /// <summary>
        /// Marked Obsolete with no message; returns the REST payload, or null when Error is set.
        /// </summary>
        [System.Obsolete]
        public async Task<List<AlertCategoryMODE>> GetAlertCategoryMODE(string lat, string lon)
        {
            var answer = new List<AlertCategoryMODE>();
            using (var service = new RestService())
            {
                var result = await service.GetAlertCategoryMODE(lat, lon);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the full category response for the coordinates, or null on error; the
        /// coordinates travel as strings exactly as the caller formats them.
        /// </summary>
        public async Task<RespGetAlertCategory> GetAlertCategoryAllInfo(string lat, string lon)
        {
            var answer = new RespGetAlertCategory();
            using (var service = new RestService())
            {
                var result = await service.GetAlertCategoryAllInfo(lat, lon);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return null;
        }
        
        /// <summary>
        /// On success each subcategory gets an image keyed by its own ID before the list is
        /// returned; on error the result is null, not the empty list created below.
        /// </summary>
        public async Task<List<AlertSubCategory>> GetAlertSubCategoryForInsert(string IDCat)
        {
            var answer = new List<AlertSubCategory>();
            using (var service = new RestService())
            {
                var result = await service.GetAlertSubCategoryForInsert(IDCat);
                if (!result.Error)
                {
                    answer = result.DataObject;
                    foreach (var item in answer)
                    {
                        item.PinImage64String_ImageSubCategory = ImageComposer.GetFromResources(item.ID, "SUBCATEGORY", 0, true);
                    }

                    return answer;
                }
            }
            return null;
        }



        /// <summary>
        /// Posts a comment on an alert. When IDAlert is not a GUID it returns false without
        /// contacting the server; otherwise it returns the response's IsValid.
        /// </summary>
        public async Task<bool> CommentAlert(string IDAlert, string descr)
        {
            bool result = false;
            System.Guid IDALert;
            if (System.Guid.TryParse(IDAlert, out IDALert))
            {
                using (var service = new ApiService())
                {
                    AlertCommentPost_IN newCommentAlert = new AlertCommentPost_IN()
                    {
                        Message = descr,
                        IDAlert = IDALert
                    };
                    var resultComment = await service.Comment(newCommentAlert);
                    if (resultComment.IsValid)
                    {
                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reverse-geocodes the coordinates, then sends them to the server with the resolved
        /// address and returns the server's boolean. Empty coordinates, a null geocoder result and
        /// any exception inside, including parse failures, all give false.
        /// </summary>
        public async Task<bool> SetUserPosition(string LAT, string LON)
        {
            if (!string.IsNullOrEmpty(LAT) && !string.IsNullOrEmpty(LON))
            {
                try
                {
                    using (var service = new RestService())
                    {
                        ServiceRequest_AddressGeoloc addressServiceRequest = new ServiceRequest_AddressGeoloc();
                        double latit = 0;
                        double longit = 0;
                        // Parses with the current culture first. A whole latitude is taken as a
                        // sign that the separator was read as a grouping mark, so both values are
                        // parsed again with the invariant culture after commas become dots.
                        // Example under a comma-decimal culture: "45.4642" first gives 454642,
                        // which is whole, so the retry yields 45.4642. A true whole value such as
                        // "45" is parsed again but keeps the same number.
                        try
                        {
                            latit = Convert.ToDouble(LAT);
                            longit = Convert.ToDouble(LON);

                            if (Math.Truncate(latit) == latit)
                            {
                                latit = Convert.ToDouble(LAT.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                                longit = Convert.ToDouble(LON.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        {
                            // Reached when the current culture cannot parse the text. Commas
                            // become dots and the current culture tries again; if latitude is
                            // still whole, dots become commas for a final attempt. Exceptions here
                            // fall to the outer catch and give false.
                            latit = Convert.ToDouble(LAT.Replace(",", "."));
                            longit = Convert.ToDouble(LON.Replace(",", "."));

                            if (Math.Truncate(latit) == latit)
                            {
                                latit = Convert.ToDouble(LAT.Replace(".", ","));
                                longit = Convert.ToDouble(LON.Replace(".", ","));
                            }
                        }
                        // Reverse geocoding runs before the server call; a null result skips
                        // SetPosition and returns false.
                        var PositionTest = await CrossGeolocator.Current.GetAddressesForPositionAsync(new Position(latit, longit), null);

                        if (PositionTest != null)
                        {
                            // Only the first address is used; if there is none, SetPosition is
                            // still called with an empty address request.
                            Address addr = PositionTest.FirstOrDefault();
                            if (addr != null)
                            {
                                addressServiceRequest.AdminArea = addr.AdminArea;
                                addressServiceRequest.CountryCode = addr.CountryCode;
                                addressServiceRequest.CountryName = addr.CountryName;
                                addressServiceRequest.FeatureName = addr.FeatureName;
                                addressServiceRequest.PostalCode = addr.PostalCode;
                                addressServiceRequest.SubLocality = addr.SubLocality;
                                addressServiceRequest.Thoroughfare = addr.Thoroughfare;
                                addressServiceRequest.SubThoroughfare = addr.SubThoroughfare;
                                addressServiceRequest.Locality = addr.Locality;
                                addressServiceRequest.SubAdminArea = addr.SubAdminArea;
                            }

                            // The original LAT and LON strings are sent, not the parsed doubles,
                            // which serve only for geocoding.
                            var result = await service.SetPosition(LAT, LON, addressServiceRequest);
                            if (!result.Error)
                            {
                                return result.DataObject;
                            }
                        }
                        // Reached when geocoding returned null or the server flagged Error.
                        return false;
                    }
                }
                catch
                {

                }
            }
            // Also the result for a null or empty LAT or LON and for any caught exception.
            return false;
        }

        /// <summary>
        /// Sends a check for an alert together with the caller's position: a confirmation when
        /// isConfirmed is true, a rejection otherwise. A non-GUID IDAlert gives false with no
        /// request; otherwise the result is the response's IsValid.
        /// </summary>
        public async Task<bool> ConfirmRejectAlert(string IDAlert, bool isZoneResponsible, bool isConfirmed, string LAT, string LON)
        {
            bool result = false;
            System.Guid IDALert;
            if (System.Guid.TryParse(IDAlert, out IDALert))
            {
                // Same culture fallback as in SetUserPosition, but with no outer catch: if the
                // fallback parse also fails, the exception propagates to the caller.
                double latit = 0;
                double longit = 0;
                try
                {
                    latit = Convert.ToDouble(LAT);
                    longit = Convert.ToDouble(LON);

                    if (Math.Truncate(latit) == latit)
                    {
                        latit = Convert.ToDouble(LAT.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                        longit = Convert.ToDouble(LON.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    latit = Convert.ToDouble(LAT.Replace(",", "."));
                    longit = Convert.ToDouble(LON.Replace(",", "."));

                    if (Math.Truncate(latit) == latit)
                    {
                        latit = Convert.ToDouble(LAT.Replace(".", ","));
                        longit = Convert.ToDouble(LON.Replace(".", ","));
                    }
                }

                using (var service = new ApiService())
                {
                    AlertCheckPost_IN confermaSegnalazione = new AlertCheckPost_IN()
                    {
                        Check = isConfirmed,
                        IDAlert = IDALert,
                        IsZoneResponsible = isZoneResponsible,
                        Latitude = latit,
                        Longitude = longit
                    };
                    var resultCheck = await service.AlertCheck(confermaSegnalazione);
                    if (resultCheck.IsValid)
                    {
                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }
            }
            return result;
        }



        /// <summary>
        /// Forwards an alert by id. A non-GUID id gives false without a request; otherwise the
        /// result is the response's IsValid.
        /// </summary>
        public async Task<bool> Forward(string IDAlert)
        {
            bool result = false;
            System.Guid IDALert;
            if (System.Guid.TryParse(IDAlert, out IDALert))
            {
                using (var service = new ApiService())
                {
                    AlertForwardPost_IN forward = new AlertForwardPost_IN()
                    {
                        IDAlert = IDALert,
                    };
                    var resultForward = await service.Forward(forward);
                    if (resultForward.IsValid)
                    {
                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Posts a reject request by id alone. Unlike ConfirmRejectAlert with isConfirmed false, it
        /// sends no position and no zone flag.
        /// </summary>
        public async Task<bool> Reject(string IDAlert)
        {
            bool result = false;
            System.Guid IDALert;
            if (System.Guid.TryParse(IDAlert, out IDALert))
            {
                using (var service = new ApiService())
                {
                    AlertRejectPost_IN rejectAlert = new AlertRejectPost_IN()
                    {
                        IDAlert = IDALert,
                    };
                    var resultForward = await service.Reject(rejectAlert);
                    if (resultForward.IsValid)
                    {
                        return true;
                    }
                    else
                    {

                        return false;
                    }
                }
            }
            return result;
        }


        
        /// <summary>
        /// Returns the server's string, or an empty string rather than null on error; the attribute
        /// points callers to CheckCloseOnAlertCreation.
        /// </summary>
        [System.Obsolete("Viene utilizzato il metodo CheckCloseOnAlertCreation che ritorna un'informazione in più")]
        public async Task<string> CheckGroupCloseOnAlertCreation(string IDAlert)
        {

            using (var service = new RestService())
            {
                var result = await service.CheckGroupCloseOnAlertCreation(IDAlert);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the fuller check response, or null on error.
        /// </summary>
        public async Task<ServiceResponse_CheckCloseOnAlertCreation> CheckCloseOnAlertCreation(string IDAlert)
        {

            using (var service = new RestService())
            {
                var result = await service.CheckCloseOnAlertCreation(IDAlert);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns DataObject without looking at Error, so a failed call yields whatever the
        /// response holds in DataObject.
        /// </summary>
        public async Task<List<UserVehicle>> GetUserVehicle(string IDUser)
        {
            using (var service = new RestService())
            {
                var result = await service.GetUserVehicle(IDUser);
                return result.DataObject;
            }
        }

        /// <summary>
        /// Resolves an address for the coordinates first, then queries certified users for the
        /// logged-in user's ID. Errors give an empty list rather than null.
        /// </summary>
        public async Task<List<Models.CertifiedUserPosition>> GetCertifiedUsersPositions(string lat, string lon)
        {

            using (var service = new RestService())
            {

                //Popolo l'indirizzo da passare in parametro al servizio per tornare gli utenti certificati con i relativi punti di passaggio cui si trovano
                ServiceRequest_AddressGeoloc AddressSearch = await GetTripPositionAddress(lat, lon);

                // Reads the static logged-in user from Settings, so this needs a signed-in user; a
                // null UserLoggedIn throws here.
                var result = await service.GetCertifiedUsersPositions(Helpers.Settings.UserLoggedIn.ID, lat, lon, AddressSearch);
                if (!result.Error)
                {
                    return result.DataObject;
                }
            }
            return new List<CertifiedUserPosition>();
        }

        /// <summary>
        /// Queries points of interest inside the box set by its north-east and south-west corners
        /// at the given precision. As in GetUserVehicle, DataObject is returned without an Error
        /// check.
        /// </summary>
        public async Task<List<POIMap>> GetPOIVisible(decimal latNE, decimal lonNE, decimal latSO, decimal lonSO, int precision)
        {
            using (var service = new RestService())
            {
                var result = await service.GetVisiblePOI(latNE, lonNE, latSO, lonSO, precision);
                return result.DataObject;
            }
        }

        /// <summary>
        /// Loads one alert's detail for the user, language and position, and attaches the four
        /// images as GetAlertNearToMeINMAP does; returns null on error.
        /// </summary>
        public async Task<SAFE_AlertDetail> SAFE_GetAlertByID(string idalert, string lang, string iduser, string latitude, string longitude)
        {
            SAFE_AlertDetail answer = new SAFE_AlertDetail();
            using (var service = new RestService())
            {
                var result = await service.SAFE_GetAlertDetail(idalert, lang, iduser, latitude, longitude);
                if (!result.Error)
                {
                    var m = result.DataObject;
                    // m and result.DataObject are the same object, so the full pin uses the Active
                    // flag from the server's detail.
                    m.PinImage64String_ImagePinPoint = ImageComposer.GetFromResources(m.IDAlertCategory.ToString() ?? "", "CATEGORY_PIN", 9, result.DataObject.Active);
                    m.PinImage64String_ImagePinPointSmall = ImageComposer.GetFromResources(m.IDAlertCategory.ToString() ?? "", "CATEGORY_PINSMALL", 0, true);
                    m.PinImage64String_ImageCategory = ImageComposer.GetFromResources(m.IDAlertCategory.ToString() ?? "", "CATEGORY_IMAGE", 0, true);
                    m.PinImage64String_ImageSubCategory = ImageComposer.GetFromResources(m.IDAlertSubCategory.ToString() ?? "", "SUBCATEGORY", 0, true);

                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces App.EventsAvailable with a new ObservableCollection when the response is valid;
        /// a null or invalid response leaves the existing collection untouched.
        /// </summary>
        public async Task GetAllEvents()
        {
            using (var service = new ApiService())
            {
                var result = await service.GetAllEvents();
                if (result != null && (result?.IsValid ?? false))
                {
                    App.EventsAvailable = new System.Collections.ObjectModel.ObservableCollection<Event>(result.Data);
                }
            }
        }


        
        /// <summary>
        /// Returns the category payload only when the response exists, its Data is not null and
        /// IsValid is true; otherwise null.
        /// </summary>
        public async Task<AlertCategoryGetAll_OUT> GetAlertCategories()
        {
            using (var service = new ApiService())
            {
                var result = await service.GetAllAlertCategory();
                if ((result != null) && (result.Data != null) && result.IsValid)
                {
                    return result.Data;
                }
            }
            return null;
        }
    }
}
