using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// A service request received by an operator: its detail and the status changes it allows.
    /// </summary>
    public class ViewRequestServiceViewModel : BaseViewModel
    {
        MRequestService requestService;
        public MRequestService RequestService
        {
            get { return requestService; }
            set { SetPropertyChanged(ref requestService, value); }
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        public async Task GetRequestService(Guid idRequestService)
        {
            using var api = new ApiService();
            var response = await api.GetRequestService(idRequestService);
            if (response != null && response.IsValid && response.Data != null)
                RequestService = response.Data;
        }

        /// <summary>
        /// Sends the action with the values the user filled in, then reloads the request so the
        /// new status and the actions still available are shown.
        /// </summary>
        public async Task ChangeStatus(int idRequestService, string action, List<KeyValue<string, string>> additionalValues)
        {
            using var api = new ApiService();
            var request = new ServiceRequest_RequestServiceChangeStatus()
            {
                IdRequestService = idRequestService,
                Action = action,
                AdditionalValues = new List<KeyValue<string, string>>(additionalValues)
            };
            var response = await api.ChangeStatus(request);
            if (response != null && response.IsValid && RequestService != null)
                await GetRequestService(RequestService.UID);
        }
    }
}
