using System;
using System.Collections.Generic;
using Crowd.Alerting.Helpers;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A received service request, as shown to the operator by ViewRequestServicePage.
    /// </summary>
    public class MRequestService : BaseBindingModel
    {
        public int ID { get; set; }
        public Guid UID { get; set; }
        public string TitleGroupService { get; set; }
        public DateTime InsertDate { get; set; }
        public string StatusKey { get; set; }
        public string Username { get; set; }
        public string Phone { get; set; }
        public string Note { get; set; }
        public string ComposedAddress { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public List<MRequestServiceComment> Comments { get; set; }
        public List<MRequestServiceActionAvailable> ActionAvailable { get; set; }

        public string DateView => InsertDate.ToString("dd/MM/yyyy HH:mm");
        public string StatusKeyTranslated => Language.GetStringByKey(StatusKey);
    }

    /// <summary>
    /// One note added to a service request while its status changed.
    /// </summary>
    public class MRequestServiceComment : BaseBindingModel
    {
        public string NameUser { get; set; }
        public DateTime InsertDate { get; set; }
        public string Note { get; set; }

        public string InsertDateView => InsertDate.ToString("dd/MM/yyyy HH:mm");

        public int MaxHeightDescription
        {
            get
            {
                if (Note != null && Note.Length >= 30)
                    return (int)(0.75 * Note.Length);

                return 55;
            }
        }
    }
}
