using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Request;
using Newtonsoft.Json;

namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Client of the server's REST calls: each method posts to rest/&lt;method name&gt; and reads a
    /// BaseResponse. A failed call (no answer, an error status or unreadable JSON) gives Error = true
    /// and the default DataObject.
    /// </summary>
    public class RestService : IDisposable
    {
        private readonly HttpClient client;

        public RestService()
        {
            client = new HttpClient();
        }

        public void Dispose()
        {
            client.Dispose();
        }

        #region User / login / profile

        public Task<BaseResponse<User>> RegisterUserByPhone(string phoneNumber) => Post<User>(new { phoneNumber });

        public Task<BaseResponse<User>> VerifyPhoneCode(string phoneNumber, string code) => Post<User>(new { phoneNumber, code });

        public Task<BaseResponse<User>> GetActiveUserByPhone() => Post<User>(null);

        public Task<BaseResponse<UserInfoStartUp>> GetUserInfoStratUp() => Post<UserInfoStartUp>(null);

        public Task<BaseResponse<UserResourcers>> GetUserResourcesStatus(string idUser) => Post<UserResourcers>(new { idUser });

        public Task<BaseResponse<bool>> UpdateUserDownloadResources(string idUser, bool flag) => Post<bool>(new { idUser, flag });

        public Task<BaseResponse<bool>> UpdateUserDownloadTranslations(string idUser, bool flag) => Post<bool>(new { idUser, flag });

        public Task<BaseResponse<bool>> UpdateUserDownloadParameters(string idUser, bool flag) => Post<bool>(new { idUser, flag });

        public Task<BaseResponse<bool>> UpdateUserLanguage() => Post<bool>(null);

        public Task<BaseResponse<User>> UpdateUserMailNotificationStatus(string idUser, bool notificationByEmail) => Post<User>(new { idUser, notificationByEmail });

        public Task<BaseResponse<bool>> UpdateUserShowAlertLimit(string idUser, int alertLimit) => Post<bool>(new { idUser, alertLimit });

        public Task<BaseResponse<User>> UpdateUserAdaptiveGPSStatus(string idUser, bool adaptiveGPS) => Post<User>(new { idUser, adaptiveGPS });

        public Task<BaseResponse<bool>> UpdateUserAdaptiveGPSSBackground(string idUser, bool backgroundGPS) => Post<bool>(new { idUser, backgroundGPS });

        public Task<BaseResponse<bool>> UpdateUserFlag(DateTime? flagPersonalDataProtection, DateTime? flagTermsOfUse, DateTime? flagLicenseRestriction)
            => Post<bool>(new { flagPersonalDataProtection, flagTermsOfUse, flagLicenseRestriction });

        public Task<BaseResponse<bool>> SetAlreadyRateApp() => Post<bool>(null);

        public Task<BaseResponse<string>> UnsubscribeUserByPhoneOnAPP() => Post<string>(null);

        #endregion

        #region Device / push

        public Task<BaseResponse<bool>> RegisterDevice(string pushToken, string idUser) => Post<bool>(new { pushToken, idUser });

        public Task<BaseResponse<bool>> UnregisterDevice(string pushToken, string idUser) => Post<bool>(new { pushToken, idUser });

        #endregion

        #region Certified users

        public Task<BaseResponse<CertifiedUserRole>> GetProfileCertifiedRole() => Post<CertifiedUserRole>(null);

        public Task<BaseResponse<CertifiedUserMobile>> GetCertifiedUserMobile(string idUser) => Post<CertifiedUserMobile>(new { idUser });

        public Task<BaseResponse<bool>> SetCertifiedUsersIsWorking(string idUser, bool isWorking) => Post<bool>(new { idUser, isWorking });

        public Task<BaseResponse<List<CertifiedUserPosition>>> GetCertifiedUsersPositions(string idUser, string lat, string lon, ServiceRequest_AddressGeoloc address)
            => Post<List<CertifiedUserPosition>>(new ServiceRequest_GetCertifiedPosition { AddressInfo = address, IdUser = idUser, Latitude = lat, Longitude = lon });

        #endregion

        #region Vehicles

        public Task<BaseResponse<List<UserVehicle>>> GetUserVehicle(string idUser) => Post<List<UserVehicle>>(new { idUser });

        public Task<BaseResponse<bool>> InsertUserVehicle(string idUser, string vehicleName, string vehiclePhoto, string vehiclePlatePhoto)
            => Post<bool>(new { idUser, vehicleName, vehiclePhoto, vehiclePlatePhoto });

        public Task<BaseResponse<bool>> DeleteUserVehicle(string idVehicle) => Post<bool>(new { idVehicle });

        #endregion

        #region Alerts

        public Task<BaseResponse<List<AlertMap>>> GetAlertNearToMeINMAP(string idUser, string lat, string lon, string km, string idMyAlert)
            => Post<List<AlertMap>>(new { idUser, lat, lon, km, idMyAlert });

        public Task<BaseResponse<Alert>> GetAlertByID(string idAlert) => Post<Alert>(new { idAlert });

        public Task<BaseResponse<int>> CountReportFromAlertIdOnlyAPP(string idAlert) => Post<int>(new { idAlert });

        public Task<BaseResponse<SAFE_AlertDetail>> SAFE_GetAlertDetail(string idAlert, string lang, string idUser, string latitude, string longitude)
            => Post<SAFE_AlertDetail>(new { idAlert, lang, idUser, latitude, longitude });

        public Task<BaseResponse<string>> InsertNewAlertItem(string id, string idUser, string idAlertCategory, string idAlertSubCategory, double longitude, double latitude,
            string description, string address, string photoBase64, ServiceRequest_AddressGeoloc addressGeo, List<AlertAdditionalInfoCustom> additionalInfo,
            bool fromPhoneWithDev, string relatedVehicleId, bool photoFromCamera)
            => Post<string>(new { id, idUser, idAlertCategory, idAlertSubCategory, longitude, latitude, description, address, photoBase64, addressGeo, additionalInfo, fromPhoneWithDev, relatedVehicleId, photoFromCamera });

        public Task<BaseResponse<ServiceResponse_CheckCloseOnAlertCreation>> CheckCloseOnAlertCreation(string idAlert) => Post<ServiceResponse_CheckCloseOnAlertCreation>(new { idAlert });

        public Task<BaseResponse<string>> CheckGroupCloseOnAlertCreation(string idAlert) => Post<string>(new { idAlert });

        #endregion

        #region Categories

        public Task<BaseResponse<List<AlertCategory>>> GetAllCategory() => Post<List<AlertCategory>>(null);

        public Task<BaseResponse<List<AlertCategoryMODE>>> GetAlertCategoryMODE(string lat, string lon) => Post<List<AlertCategoryMODE>>(new { lat, lon });

        public Task<BaseResponse<RespGetAlertCategory>> GetAlertCategoryAllInfo(string lat, string lon) => Post<RespGetAlertCategory>(new { lat, lon });

        public Task<BaseResponse<List<AlertSubCategory>>> GetAlertSubCategoryForInsert(string idCategory) => Post<List<AlertSubCategory>>(new { idCategory });

        #endregion

        #region Notifications / communications

        public Task<BaseResponse<NotificationPostGetPaged_OUT>> GetNotificationPaged(int nJumpElement, string typology) => Post<NotificationPostGetPaged_OUT>(new { nJumpElement, typology });

        public Task<BaseResponse<int>> GetNotificationNumberNotView() => Post<int>(null);

        public Task<BaseResponse<AppNotification>> GetCommunicationById(string idCommunication) => Post<AppNotification>(new { idCommunication });

        #endregion

        #region Monitoring

        public Task<BaseResponse<MonitoringServiceResponse.ServiceRequest_GetEnabledMonitoring>> GetEnabledMonitoring(ServiceRequest_AddressGeoloc address, string lat, string lon)
            => Post<MonitoringServiceResponse.ServiceRequest_GetEnabledMonitoring>(new { address, lat, lon });

        public Task<BaseResponse<MonitoringApp>> CreateMonitoring(CreateMonitoring configuration, ServiceRequest_AddressGeoloc address, string lat, string lon)
            => Post<MonitoringApp>(new { configuration, address, lat, lon });

        public Task<BaseResponse<MonitoringApp>> UpdateMonitoring(UpdateMonitoring updateMonitoring, string lat, string lon, ServiceRequest_AddressGeoloc address)
            => Post<MonitoringApp>(new { updateMonitoring, lat, lon, address });

        public Task<BaseResponse<MonitoringApp>> GetMonitoringById(int idMonitoring) => Post<MonitoringApp>(new { idMonitoring });

        public Task<BaseResponse<List<MonitoringApp>>> SetFollowMonitoring(int idMonitoring, bool confirm) => Post<List<MonitoringApp>>(new { idMonitoring, confirm });

        public Task<BaseResponse<List<MonitoringApp>>> GetFollowedMonitoring() => Post<List<MonitoringApp>>(null);

        public Task<BaseResponse<bool>> CloseFollowMonitoring(int idMonitoring) => Post<bool>(new { idMonitoring });

        public Task<BaseResponse<MonitoringPositionApp>> GetLastFollowerPosition(int idMonitoring) => Post<MonitoringPositionApp>(new { idMonitoring });

        public Task<BaseResponse<MonitoringServiceResponse.ServiceRequest_GetActiveMonitoring>> GetActiveMonitoring()
            => Post<MonitoringServiceResponse.ServiceRequest_GetActiveMonitoring>(null);

        public Task<BaseResponse<List<MonitoringConfigCertUser>>> GetConfigForCertifiedUserGroup() => Post<List<MonitoringConfigCertUser>>(null);

        public Task<BaseResponse<List<MonitoringConfigUserTypologyApp>>> AddUserTypology(int idMonitoringConfig, string name, int requestTime)
            => Post<List<MonitoringConfigUserTypologyApp>>(new ServiceRequest_AddUserTypology { IdUser = Settings.UserLoggedIn?.ID, IdMonitoring = idMonitoringConfig, Name = name, RequestTime = requestTime });

        public Task<BaseResponse<bool>> RemoveUserTypology(int idMonitoringUserTypology)
            => Post<bool>(new ServiceRequest_RemoveUserTypology { IdUser = Settings.UserLoggedIn?.ID, IdMonitoringUserTypology = idMonitoringUserTypology });

        #endregion

        #region SafeNet links

        public Task<BaseResponse<List<SafeNetLink>>> GetSafenetLinks(Guid idUser) => Post<List<SafeNetLink>>(new ServiceRequest_GetSafenetLinks { IDUser = idUser });

        public Task<BaseResponse<string>> AddSafeNetLinks(Guid idUser, string phone) => Post<string>(new ServiceRequest_AddSafeNetLinks { IDUser = idUser, PhoneUser = phone });

        public Task<BaseResponse<bool>> RemoveSafenetLinks(Guid idLink) => Post<bool>(new ServiceRequest_RemoveSafeNetLinks { ID = idLink });

        public Task<BaseResponse<bool>> ApproveSafenetLinks(Guid idLink) => Post<bool>(new ServiceRequest_RemoveSafeNetLinks { ID = idLink });

        public Task<BaseResponse<bool>> RefuseSafenetLinks(Guid idLink) => Post<bool>(new ServiceRequest_RemoveSafeNetLinks { ID = idLink });

        #endregion

        #region Zones / positions / POI

        public Task<BaseResponse<List<UserArea>>> GetUserArea(string idUser) => Post<List<UserArea>>(new { idUser });

        public Task<BaseResponse<bool>> InsertNewArea(string areaName, string address, string idUser, double lat, double lon) => Post<bool>(new { areaName, address, idUser, lat, lon });

        public Task<BaseResponse<bool>> DeleteZone(string idZone) => Post<bool>(new { idZone });

        public Task<BaseResponse<List<string>>> GetCoordinateFromAddressZone(string address) => Post<List<string>>(new { address });

        public Task<BaseResponse<bool>> SetPosition(string lat, string lon, ServiceRequest_AddressGeoloc address) => Post<bool>(new { lat, lon, address });

        public Task<BaseResponse<List<POIMap>>> GetVisiblePOI(decimal latNE, decimal lonNE, decimal latSW, decimal lonSW, int precision)
            => Post<List<POIMap>>(new { latNE, lonNE, latSW, lonSW, precision });

        #endregion

        #region Resources / translations / parameters

        public Task<BaseResponse<List<Models.Resources>>> GetAllResources() => Post<List<Models.Resources>>(null);

        public Task<BaseResponse<List<LanguageLabel>>> GetAllLabelsByLanguageDescr() => Post<List<LanguageLabel>>(null);

        public Task<BaseResponse<List<Parameter>>> GetAPPParameters() => Post<List<Parameter>>(null);

        public Task<BaseResponse<List<Languages>>> GetAllLanguages() => Post<List<Languages>>(null);

        public Task<BaseResponse<List<PhonePrefix>>> GetAllPhonePrefix() => Post<List<PhonePrefix>>(null);

        #endregion

        #region Services / logs / app

        public Task<BaseResponse<bool>> SendEmailEmergencyService(EmergencyCyberRequest request) => Post<bool>(request);

        public Task<BaseResponse<bool>> Request1SAFEActivation() => Post<bool>(null);

        public Task<BaseResponse<bool>> InsertAPPLog(string log, string area, string operation) => Post<bool>(new { log, area, operation });

        public Task<BaseResponse<string>> CheckVersion(string os, string version) => Post<string>(new { os, version });

        public Task<BaseResponse<string>> GetNumberRegistered() => Post<string>(null);

        #endregion

        /// <summary>
        /// Posts body (an empty object when null) to rest/&lt;method&gt; and reads the answer.
        /// </summary>
        private async Task<BaseResponse<T>> Post<T>(object body, [CallerMemberName] string method = "")
        {
            var answer = await Send<BaseResponse<T>>(client, string.Format(Constants.RestUrl, "rest/" + method), body).ConfigureAwait(false);
            return answer ?? new BaseResponse<T> { Error = true };
        }

        /// <summary>
        /// Posts body as JSON with the caller's headers (login token, phone, language, last position,
        /// push token) and reads the JSON answer; null when the call or the reading fails.
        /// </summary>
        internal static async Task<TAnswer> Send<TAnswer>(HttpClient httpClient, string url, object body) where TAnswer : class
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body ?? new object()), Encoding.UTF8, "application/json");
                    request.Headers.TryAddWithoutValidation("X-Token", Settings.TokenLogin ?? "");
                    request.Headers.TryAddWithoutValidation("X-Phone", Settings.TelephoneNumber ?? "");
                    request.Headers.TryAddWithoutValidation("X-Lang", Settings.LanguageDesc ?? "");
                    request.Headers.TryAddWithoutValidation("X-Lat", Settings.LastValidLatitude.ToString(CultureInfo.InvariantCulture));
                    request.Headers.TryAddWithoutValidation("X-Lon", Settings.LastValidLongitude.ToString(CultureInfo.InvariantCulture));
                    request.Headers.TryAddWithoutValidation("X-Device", Settings.PushToken ?? "");
                    using (var response = await httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                            return null;
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return JsonConvert.DeserializeObject<TAnswer>(json);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
