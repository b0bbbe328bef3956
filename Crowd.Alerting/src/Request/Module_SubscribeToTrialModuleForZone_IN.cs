/*
 * Identifies by integer IdModule the module for a trial subscription.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class Module_SubscribeToTrialModuleForZone_IN : BaseBindingModel
    {
        public int IdModule { get; set; }
    }
}
