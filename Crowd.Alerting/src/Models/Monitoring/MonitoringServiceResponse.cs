/*
 * Containers for two service replies: the enabled configs with follower and remaining-trip counts,
 * and the user's own active monitoring plus the monitorings they follow.
 */
using System.Collections.Generic;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringServiceResponse
    {
        public class ServiceRequest_GetEnabledMonitoring
        {
            public int NumberFollower { get; set; }
            public int RemainTrip { get; set; }
            public List<MonitoringConfigApp> Configs { get; set; }
        }
        public class ServiceRequest_GetActiveMonitoring
        {
            public MonitoringApp Monitoring { get; set; }
            public List<MonitoringApp> FollowedMonitoring { get; set; }
        }
    }
}
