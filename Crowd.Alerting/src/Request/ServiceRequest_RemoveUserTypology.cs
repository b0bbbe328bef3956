/*
 * Carries a user id string and the integer id of the monitoring user typology to remove.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_RemoveUserTypology : BaseBindingModel
    {
        public string IdUser;
        public int IdMonitoringUserTypology;
    }
}
