/*
 * Carries a NotificationType string naming which notifications to mark viewed.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class Notification_SetAllNotificationViewed_IN : BaseBindingModel
    {
        public string NotificationType { get; set; }
    }
}
