/*
 * One recorded position of a monitoring session, linked by IDMonitoring, with decimal coordinates,
 * a timestamp, an address broken into administrative levels, locality, country and tracking text.
 */
using System;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringPositionApp
    {
        public int ID { get; set; }
        public int IDMonitoring { get; set; }
        public decimal Longitude { get; set; }
        public decimal Latitude { get; set; }
        public DateTime Date { get; set; }
        public string Address { get; set; }
        public string Administrative_area_level_1 { get; set; }
        public string Administrative_area_level_2 { get; set; }
        public string Administrative_area_level_3 { get; set; }
        public string Locality { get; set; }
        public string Country { get; set; }
        public string TrackingInfo { get; set; }
    }
}
