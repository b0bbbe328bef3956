using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;

namespace Crowd.Alerting.Services
{
    /// <summary>
    /// Client of the server's newer API: each method posts to api/&lt;method name&gt; and reads an
    /// ApiResponse. A failed call (no answer, an error status or unreadable JSON) gives IsValid = false
    /// and the default Data.
    /// </summary>
    public class ApiService : IDisposable
    {
        private readonly HttpClient client;

        public ApiService()
        {
            client = new HttpClient();
        }

        public void Dispose()
        {
            client.Dispose();
        }

        #region User

        public Task<ApiResponse<AppUser>> GetInfoUser() => Post<AppUser>(null);

        public Task<ApiResponse<AppUser>> SetAddressEmailUser(ServiceRequest_UserPostSetAddressEmailUser_IN request) => Post<AppUser>(request);

        public Task<ApiResponse<AppUser>> SetInfoUser(UserPostSetInfoUser_IN request) => Post<AppUser>(request);

        public Task<ApiResponse<bool>> CheckUserNameUnique(string username) => Post<bool>(new { username });

        public Task<ApiResponse<bool>> UseInvitationCode(string invitationCode) => Post<bool>(new { invitationCode });

        public Task<ApiResponse<PlacesLocationPredictions>> GetPlacesPredictions(string input, string countryCode) => Post<PlacesLocationPredictions>(new { input, countryCode });

        public Task<ApiResponse<PlaceInformation>> GetPlaceDetails(string placeId) => Post<PlaceInformation>(new { placeId });

        #endregion

        #region Gaming

        public Task<ApiResponse<GameGetMyInfo_OUT>> GameGetMyInfo() => Post<GameGetMyInfo_OUT>(null);

        public Task<ApiResponse<AppGameCreateInvitationCode_OUT>> GameCreateInvitationCode() => Post<AppGameCreateInvitationCode_OUT>(null);

        public Task<ApiResponse<bool>> GameCollectAward(int idAward) => Post<bool>(new { idAward });

        #endregion

        #region Alerts / categories

        public Task<ApiResponse<AlertPostGetMyAlert_OUT>> GetMyAlertPaged(AlertPostGetMyAlert_IN request) => Post<AlertPostGetMyAlert_OUT>(request);

        public Task<ApiResponse<AlertCheckPost_OUT>> AlertCheck(AlertCheckPost_IN request) => Post<AlertCheckPost_OUT>(request);

        public Task<ApiResponse<AlertCheckPost_OUT>> Comment(AlertCommentPost_IN request) => Post<AlertCheckPost_OUT>(request);

        public Task<ApiResponse<AlertCheckPost_OUT>> Forward(AlertForwardPost_IN request) => Post<AlertCheckPost_OUT>(request);

        public Task<ApiResponse<AlertCheckPost_OUT>> Reject(AlertRejectPost_IN request) => Post<AlertCheckPost_OUT>(request);

        public Task<ApiResponse<AlertCategoryGetAll_OUT>> GetAllAlertCategory() => Post<AlertCategoryGetAll_OUT>(null);

        #endregion

        #region Notifications

        public Task<ApiResponse<bool>> SetOtherNotificationViewed()
            => Post<bool>(new Notification_SetAllNotificationViewed_IN { NotificationType = NotificationsType.COMMUNICATION.ToString() });

        public Task<ApiResponse<bool>> SetAlertNotificationViewed()
            => Post<bool>(new Notification_SetAllNotificationViewed_IN { NotificationType = NotificationsType.ALERT.ToString() });

        #endregion

        #region Modules / subscriptions

        public Task<ApiResponse<List<AppModule>>> GetActiveModule() => Post<List<AppModule>>(null);

        public Task<ApiResponse<bool>> SubscribeWithCode(Module_SubscribeWithCode_IN request) => Post<bool>(request);

        public Task<ApiResponse<bool>> SubscribeInAppIOS(Module_SubscribeWithCode_IOS_IN request) => Post<bool>(request);

        public Task<ApiResponse<bool>> UnsubscribeInAppIOS(Module_UnSubscribe_IOS_IN request) => Post<bool>(request);

        public Task<ApiResponse<string>> CreateStripeSession(StripePostCreateStripeSession_IN request) => Post<string>(request);

        public Task<ApiResponse<bool>> UnsubscribeStripe(StripePostUnsubscribeStripe_IN request) => Post<bool>(request);

        public Task<ApiResponse<bool>> SubscribeToTrialModuleForZone(Module_SubscribeToTrialModuleForZone_IN request) => Post<bool>(request);

        #endregion

        #region Events / services / position

        public Task<ApiResponse<List<Event>>> GetAllEvents() => Post<List<Event>>(null);

        public Task<ApiResponse<Event>> UpdateCount(ServiceRequest_EventUpdateCount request) => Post<Event>(request);

        public Task<ApiResponse<PositionGetInfoFromPosition_OUT>> GetInfoFromPosition() => Post<PositionGetInfoFromPosition_OUT>(null);

        public Task<ApiResponse<bool>> SendRequestService(ServiceRequest_SendRequestService request) => Post<bool>(request);

        public Task<ApiResponse<MRequestService>> GetRequestService(Guid idRequestService) => Post<MRequestService>(new { idRequestService });

        public Task<ApiResponse<bool>> ChangeStatus(ServiceRequest_RequestServiceChangeStatus request) => Post<bool>(request);

        #endregion

        #region Webinars / information pills / onboarding

        public Task<ApiResponse<AppWebinar>> GetWebinarByUid(string uid) => Post<AppWebinar>(new { uid });

        public Task<ApiResponse<List<AppWebinar>>> GetAllWebinarVideo(int idModule) => Post<List<AppWebinar>>(new { idModule });

        public Task<ApiResponse<bool>> SetWebinarViewed(WebinarSetWebinarViewed_IN request) => Post<bool>(request);

        public Task<ApiResponse<List<AppInformationPill>>> GetAllInformationPill(int idModule) => Post<List<AppInformationPill>>(new { idModule });

        public Task<ApiResponse<List<AppOnboarding>>> GetAllOnboardingStep() => Post<List<AppOnboarding>>(null);

        #endregion

        /// <summary>
        /// Posts body (an empty object when null) to api/&lt;method&gt; and reads the answer.
        /// </summary>
        private async Task<ApiResponse<T>> Post<T>(object body, [CallerMemberName] string method = "")
        {
            var answer = await RestService.Send<ApiResponse<T>>(client, string.Format(Constants.NewRestUrl, method), body).ConfigureAwait(false);
            return answer ?? new ApiResponse<T> { IsValid = false };
        }
    }
}
