/*
 * Holds a list of AppAlert items and a Total that may be null.
 */
using Crowd.Alerting.Models;
using System.Collections.Generic;

namespace Crowd.Alerting.Request
{
    public class AlertPostGetMyAlert_OUT
    {
        public List<AppAlert> AlertList { get; set; }
        public int? Total { get; set; }
    }
}
