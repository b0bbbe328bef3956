/*
 * Backs the profile screen: the user, gaming info, invitation code, tabs, languages and two
 * settings taken from Settings. Load methods call ApiService and store data only when the response
 * is non-null, valid and carries data, with IsBusy set around the call. Update methods send the
 * logged-in user's ID to RestService and, when the result has no error, write the result back to
 * Settings. The AlertShowLimit setter also raises AlertShowLimitString.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;


namespace Crowd.Alerting.ViewModels
{
	public class ProfileViewModel : BaseViewModel
	{
        private AppUser profileUser;
        public AppUser ProfileUser
        {
            get { return profileUser; }
            set { SetPropertyChanged(ref profileUser, value); }
        }

        private GameGetMyInfo_OUT gamingInfo;
        public GameGetMyInfo_OUT GamingInfo
        {
            get { return gamingInfo; }
            set { SetPropertyChanged(ref gamingInfo, value); }
        }

        /// <summary>
        /// A plain field, so assigning it in GameCreateInvitationCode raises no property change.
        /// </summary>
        public AppGameCreateInvitationCode_OUT InvitationInfo;


        private List<TabOption> tabOptions;
        public List<TabOption> TabOptions
        {
            get { return tabOptions; }
            set
            {
                SetPropertyChanged(ref tabOptions, value);
            }
        }

        /// <summary>
        /// Read once when the view model is created; later changes to App.AllLanguages or Settings
        /// do not show up in these fields.
        /// </summary>
        private List<Languages> languages = App.AllLanguages;
        public List<Languages> Languages
        {
            get { return languages; }
            set
            {
                SetPropertyChanged(ref languages, value);
            }
        }

        private int alertShowLimit = Settings.AlertShowLimit;
        public int AlertShowLimit
        {
            get { return alertShowLimit; }
            set
            {
                SetPropertyChanged(ref alertShowLimit, value);
                SetPropertyChanged(nameof(AlertShowLimitString));
            }
        }

        public string ProfileCertifiedRoleImage
        {
            get
            {
                return App.ProfileCertifiedRoleImage;
            }
        }

        public string AlertShowLimitString
        {
            get
            {
                // The key is built by appending the number, so limit 50 reads
                // "PROFILO_Label_AlertLimit_50". Each allowed limit needs its own string key.
                return Language.GetStringByKey("PROFILO_Label_AlertLimit_" + AlertShowLimit);
            }
        }

        private bool backgroundGPS = Settings.BackgroundGPS;
        public bool BackgroundGPS
        {
            get { return backgroundGPS; }
            set
            {
                SetPropertyChanged(ref backgroundGPS, value);
            }
        }

        public async Task GetProfile()
        {
            IsBusy = true;
            using (ApiService apiService = new ApiService())
            {
                ApiResponse<AppUser> response = await apiService.GetInfoUser();
                if (response != null)
                {
                    if (response.IsValid)
                    {
                        if (response.Data != null)
                        {
                            ProfileUser = response.Data;
                        }
                    }
                }
            }
            IsBusy = false;
        }

        public async Task GameGetMyInfo()
        {
            IsBusy = true;
            using (ApiService apiService = new ApiService())
            {
                var response = await apiService.GameGetMyInfo();
                if (response != null)
                {
                    if (response?.IsValid == true)
                    {
                        if (response.Data != null)
                        {
                            // For each catalog item, the share is user points divided by item
                            // cost, capped at 1. With 30 points and an item costing 120, the share
                            // is 0.25, so the star widths 0.25 and 0.75 draw a 1:3 bar. CanBeBuyed
                            // is true when points are at least the cost.
                            response.Data.Catalogs.ForEach(x =>
                            {
                                var percentage = (double)response.Data.Points / (double)x.Points;
                                if (percentage >= 1) percentage = 1;
                                x.CanBeBuyed = response.Data.Points >= x.Points;
                                x.PercentagePoint = new GridLength(percentage, GridUnitType.Star);
                                x.DiffPercentagePoint = new GridLength(1 - percentage, GridUnitType.Star);
                                // With zero points the filled part would be a zero star width, so
                                // it is replaced by an Auto length.
                                if(x.PercentagePoint.Value == 0)
                                {
                                    x.PercentagePoint = new GridLength(10, GridUnitType.Auto);
                                }
                            });

                            GamingInfo = response.Data;
                            SetPropertyChanged(nameof(GamingInfo));
                        }
                    }
                }
            }
            IsBusy = false;
        }

        public async Task GameCreateInvitationCode()
        {
            IsBusy = true;
            using (ApiService apiService = new ApiService())
            {
                var response = await apiService.GameCreateInvitationCode();
                if (response != null)
                {
                    if (response.IsValid)
                    {
                        if (response.Data != null)
                        {
                            InvitationInfo = response.Data;
                        }
                    }
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns the service's Data and ErrorCode whenever a response arrives; a null response
        /// gives (false, ""). IsBusy is cleared on both paths before returning.
        /// </summary>
        public async Task< (bool,string) > CollectAward(int idAward)
        {
            IsBusy = true;
            using (ApiService apiService = new ApiService())
            {
                var response = await apiService.GameCollectAward(idAward);
                if (response != null)
                {
                    IsBusy = false;
                    return (response.Data, response.ErrorCode);
                }
            }
            IsBusy = false;
            return (false,"");
        }

        public async Task<bool> UpdateUserMailNotificationStatus()
        {
            IsBusy = true;
            using (RestService service = new RestService())
            {
                // Sends ProfileUser.NotificationByEmail, so ProfileUser must be loaded first.
                // Success needs no Error and a non-null user, and that user replaces
                // Settings.UserLoggedIn.
                var result = await service.UpdateUserMailNotificationStatus(Settings.UserLoggedIn.ID, ProfileUser.NotificationByEmail);
                if (!result.Error)
                {
                    var user = result.DataObject;
                    if (user != null)
                    {
                        Settings.UserLoggedIn = user;
                    }
                    IsBusy = false;
                    return user != null;
                }
                IsBusy = false;
                return false;
            }
        }

        public async Task<bool> UpdateUserShowAlertLimit(int alertLimit)
        {
            IsBusy = true;
            using (RestService service = new RestService())
            {
                // On success only Settings.AlertShowLimit is written; the AlertShowLimit property
                // and its label are not changed here.
                var result = await service.UpdateUserShowAlertLimit(Settings.UserLoggedIn.ID,alertLimit);
                
                if (!result.Error)
                {
                    Settings.AlertShowLimit = alertLimit;
                    IsBusy = false;
                    return true;
                }
                IsBusy = false;
                return false;
            }
        }

        public async Task<bool> UpdateUserAdaptiveGPSStatus()
        {
            IsBusy = true;
            using (RestService service = new RestService())
            {
                // Same flow as the mail update, sending ProfileUser.AdaptiveGPS instead; it
                // returns true only when a user comes back.
                var result = await service.UpdateUserAdaptiveGPSStatus(Settings.UserLoggedIn.ID, ProfileUser.AdaptiveGPS);
                if (!result.Error)
                {
                    var user = result.DataObject;
                    if (user != null)
                    {
                        Settings.UserLoggedIn = user;
                    }
                    IsBusy = false;
                    return user != null;
                }
                IsBusy = false;
                return false;
            }
        }

        public async Task<bool> UpdateUserAdaptiveGPSSBackground()
        {
            IsBusy = true;
            using (RestService service = new RestService())
            {
                // Sends the current BackgroundGPS value and saves it to Settings only when the
                // service reports no error; on failure the property keeps the value the user
                // chose.
                var result = await service.UpdateUserAdaptiveGPSSBackground(Settings.UserLoggedIn.ID, BackgroundGPS);
                if (!result.Error)
                {
                    Settings.BackgroundGPS = BackgroundGPS;
                    IsBusy = false;
                    return true;
                }
                IsBusy = false;
                return false;
            }
        }



    }
}
