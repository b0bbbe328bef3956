/*
 * A monitoring session record with timing, status, follower counts and its configuration.
 * ConvertTOView builds a MonitoringAppView by passing this object through the base class's
 * ToJsonString and FromJsonString pair.
 */
using System;
using Newtonsoft.Json;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringApp : BaseNotifyModel
    {
        public int ID { get; set; }
        public DateTime Start { get; set; }
        public DateTime? Complete { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Code { get; set; }
        public string Status { get; set; }
        // Obsoleto
        public int RequestTime { get; set; }
        public DateTime? DateNextConfirmation { get; set; }
        public int FollowerActive { get; set; }
        public int FollowerWarned { get; set; }
        public MonitoringConfigApp MonitoringConfig { get; set; }
        public string Username { get; set; }
        public DateTime? DateLastAnswer { get; set; }

        /// <summary>
        /// Only members that the view type can read back from the produced string carry over;
        /// anything else is dropped.
        /// </summary>
        public MonitoringAppView ConvertTOView()
        {
            return FromJsonString<MonitoringAppView>(ToJsonString());
        }
    }
}
