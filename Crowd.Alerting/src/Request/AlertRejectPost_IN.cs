/*
 * Carries only the Guid of the alert being rejected.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class AlertRejectPost_IN : BaseBindingModel
    {
        public Guid IDAlert { get; set; }
    }
}
