/*
 * Names by IdModule the module whose Stripe subscription ends.
 */
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Request
{
    public class StripePostUnsubscribeStripe_IN : BaseBindingModel
    {
        public int IdModule { get; set; }
    }
}
