using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Comment attached to an alert; the author may be a backend user, an app user or an external
    /// email.
    /// </summary>
    public class SAFE_AlertReport : BaseBindingModel
    {
        /// <summary>
        /// ID (Internal usage)
        /// </summary>
        /// <value>Identifier</value>
        // ReSharper disable once InconsistentNaming
        public int ID { get; set; } // internal use

        /// <summary>
        /// ID of Alert (Required)
        /// </summary>
        /// <value>ID of Alert</value>
        public Guid IDAlert { get; set; }

        /// <summary>
        /// ID of USer BE
        /// </summary>
        /// <value>ID of User</value>
        public Guid? IDUserBE { get; set; }

        /// <summary>
        /// ID of USer APP
        /// </summary>
        /// <value>ID of User</value>
        public Guid? IDUserApp { get; set; }

        /// <summary>
        /// Not user
        /// </summary>
        /// <value>ID of User</value>
        public string EmailExtUser { get; set; }

        /// <summary>
        /// ID of Group to which inform of report
        /// </summary>
        /// <value>ID of Grpo to inform</value>
        public Guid? IDGroupUserApp { get; set; }

        /// <summary>
        /// Creation Date
        /// </summary>
        /// <value>Creation Date</value>
        public DateTime Created { get; set; }

        /// <summary>
        /// Message of Report
        /// </summary>
        /// <value>Message of Report</value>
        public string Message { get; set; }

        /// <summary>
        /// Stars provided with report
        /// </summary>
        /// <value>Stars</value>
        public int Stars { get; set; }
        public string CertifiedRoleImage { get; set; }
        public string CreatorName { get; set; }

        // ID FlowListView
        public string TimeToOpen { get; set; }
        public string TimeToOpenStr { get; internal set; }
        public object InsertDate { get; internal set; }
        public string InsertDateStr { get; internal set; }

        /// <summary>
        /// Height grows with message length once it reaches 30 characters: 40 characters gives 30,
        /// 100 gives 75. Shorter or null messages get 55, so a 30-character message (22) is smaller
        /// than a 29-character one.
        /// </summary>
        public int MaxHeightDescription
        {
            get
            {
                if (Message != null && Message.Length >= 30)
                    return (int)(0.75 * Message.Length);

                return 55;
            }
        }
    }
}
