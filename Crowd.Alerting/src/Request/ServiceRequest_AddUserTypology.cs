/*
 * Public fields carry user id string, monitoring id, name and integer RequestTime for a new
 * typology.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_AddUserTypology : BaseBindingModel
    {
        public string IdUser;
        public int IdMonitoring;
        public string Name;
        public int RequestTime;
    }
}
