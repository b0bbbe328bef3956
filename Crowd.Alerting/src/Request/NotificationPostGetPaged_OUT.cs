using Crowd.Alerting.Models;
using System.Collections.Generic;

namespace Crowd.Alerting.Request
{
    public class NotificationPostGetPaged_OUT
    {
        public List<AppNotification> NotificationList { get; set; }
        /// <summary>
        /// Number of notifications of the typology on the server, for the load-more button.
        /// </summary>
        public int? Total { get; set; }
    }
}
