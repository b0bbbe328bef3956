/*
 * Carries the integer id of the webinar to mark viewed.
 */
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Request
{
    public class WebinarSetWebinarViewed_IN : BaseBindingModel
    {
        public int IdWebinar { get; set; }
    }
}
