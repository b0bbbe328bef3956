/*
 * Carries only the Guid of the alert to forward.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class AlertForwardPost_IN : BaseBindingModel
    {
        public Guid IDAlert { get; set; }
    }
}
