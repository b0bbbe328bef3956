using Crowd.Alerting.Helpers;
using System;
using System.Collections.Generic;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// This is the result for the user's current position: the services that are available, the
    /// monitoring text, and the modules active in the zone.
    /// </summary>
    public class PositionGetInfoFromPosition_OUT
    {
        public List<AppGroupService> ServiceAvailable { get; set; }

        /// <summary>
        /// Stringa (comprendente html) contenente tutte le info del monitoraggio della posizione attuale
        /// </summary>
        public string MonitoredInfo { get; set; }

        public string MonitoredAdditionalText { get; set; }

        public string MonitoredLink { get; set; }


        /// <summary>
        /// The list element is a nullable Guid, so entries can be null as well as the list itself.
        /// </summary>
        public List<Guid?> IdsGroupMonitoring { get; set; }

        public List<AppModule> ActiveModulesInZone { get; set; }
    }
}
