/*
 * Pairs a subscription code string with the integer IdModule it applies to.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class Module_SubscribeWithCode_IN : BaseBindingModel
    {
        public string Code { get; set; }
        public int IdModule { get; set; }
    }
}
