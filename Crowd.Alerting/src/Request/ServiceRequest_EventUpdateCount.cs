/*
 * Sends an amount to add to the count of event IdEvent.
 */
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_EventUpdateCount : BaseBindingModel
    {
        public int ValueToAdd { get; set; }
        public int IdEvent { get; set; }
    }
}
