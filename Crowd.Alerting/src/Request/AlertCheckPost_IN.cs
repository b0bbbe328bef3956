/*
 * Request body checking an alert: alert Guid, check flag, zone-responsible flag and
 * latitude/longitude.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class AlertCheckPost_IN : BaseBindingModel
    {
        public Guid IDAlert { get; set; }
        public bool IsZoneResponsible { get; set; }
        public bool Check { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
