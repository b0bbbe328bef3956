/*
 * Per-alert result holding three integer counts: denials, confirmations and comments.
 */
using System;

namespace Crowd.Alerting.Request
{
    public class AlertCheckPost_OUT
    {
        public Guid IDAlert { get; set; }
        public int Denial { get; set; }
        public int Confirm { get; set; }
        public int Comment { get; set; }

    }
}
