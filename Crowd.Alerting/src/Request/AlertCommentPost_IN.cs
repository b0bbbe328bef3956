/*
 * Carries a message text with the Guid of its alert.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class AlertCommentPost_IN : BaseBindingModel
    {
        public Guid IDAlert { get; set; }
        public string Message { get; set; }
    }
}
