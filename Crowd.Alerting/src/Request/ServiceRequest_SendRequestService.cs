/*
 * Sends a free-text note for the service group IdGroupService.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_SendRequestService : BaseBindingModel
    {
        public string Note { get; set; }
        public int IdGroupService { get; set; }
    }
}
