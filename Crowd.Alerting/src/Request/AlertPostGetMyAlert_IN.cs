/*
 * Carries one integer, NJumpElement, sent when requesting the user's alerts.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class AlertPostGetMyAlert_IN : BaseBindingModel
    {
        public int NJumpElement { get; set; }
    }
}
