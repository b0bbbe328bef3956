/*
 * Requests a Stripe session for module IdModule, with TrialPeriod choosing a trial.
 */
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Request
{
    public class StripePostCreateStripeSession_IN : BaseBindingModel
    {
        public int IdModule { get; set; }
        public bool TrialPeriod { get; set; }
    }
}
