/*
 * Role entry of a monitoring config; Typology holds MONITORED or MONITOR as text, and
 * MonitoringAppView treats a MONITOR entry as certified monitoring.
 */
using System;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringConfigRoleApp
    {
        public int ID { get; set; }
        public Guid IDCertifiedUserRole { get; set; }
        public enum TipologyValues
        {
            MONITORED,
            MONITOR
        }
        public string Typology { get; set; }
    }
}
