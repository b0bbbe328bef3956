/*
 * Identifies by IdModule the module whose iOS subscription ends.
 */
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Request
{
    public class Module_UnSubscribe_IOS_IN : BaseBindingModel
    {
        public int IdModule { get; set; }
    }
}
