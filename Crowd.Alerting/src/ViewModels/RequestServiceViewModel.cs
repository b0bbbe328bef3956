/*
 * Holds the group service that a request is made for, and sends a note for it through ApiService.
 * It returns the service's answer only when the response is valid, and false otherwise.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
	public class RequestServiceViewModel : BaseViewModel, IDisposable
	{
        private AppGroupService groupService;
        public AppGroupService GroupService
        {
            get { return groupService; }
            set { SetPropertyChanged(ref groupService, value); }
        }

        public void ReBindModel(string obj = "")
        {
            // Passes the given name straight to SetPropertyChanged; the default is an empty
            // string.
            SetPropertyChanged(obj);
        }

        public async Task<bool> SendRequestService(string note)
        {
            using (var service = new ApiService())
            {
                // GroupService must be set before this call, since its ID is read to build the
                // request.
                ServiceRequest_SendRequestService request = new ServiceRequest_SendRequestService()
                {
                    IdGroupService = GroupService.ID,
                    Note = note
                };
                ApiResponse<bool> response = await service.SendRequestService(request);
                // A null or invalid response returns false, the same value as a refusal from the
                // service.
                if (response != null && response?.IsValid == true)
                {
                    return response.Data;
                }
            }
            return false;
        }
    }
}
