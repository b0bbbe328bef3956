/*
 * Holds the emergency request bound to a form and sends a given request by email through the REST
 * service.
 */
namespace Crowd.Alerting.ViewModels
{
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Services;
    using MvvmHelpers;
    using System;

    public class EmergencyServiceViewModel : BaseViewModel
    {
        private EmergencyCyberRequest cyberRequest;

        public EmergencyCyberRequest CyberRequest
        {
            get => this.cyberRequest;
            set => this.SetPropertyChanged(ref this.cyberRequest, value);
        }

        /// <summary>
        /// Sends the object passed in, not CyberRequest, and returns the boolean from the service
        /// response.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SendEmailEmergencyService(EmergencyCyberRequest obj)
        {
            using (RestService rest = new RestService())
            {
                var response = await rest.SendEmailEmergencyService(obj);
                return response.DataObject;
            }
        }
    }
}
