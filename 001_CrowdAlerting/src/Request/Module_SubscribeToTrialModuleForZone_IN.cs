using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Annotations;
using Crowd.Alerting.Renderers;
using Crowd.Alerting.Responses;
using Crowd.Alerting.Responses.Annotations;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class Module_SubscribeToTrialModuleForZone_IN : BaseBindingModel
    {
        /// <summary>
        /// Only IdModule travels in this body; it carries no zone value.
        /// </summary>
        public int IdModule { get; set; }
    }
}
