using System.Collections.Generic;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// The categories and sub-categories available at a position.
    /// </summary>
    public class RespGetAlertCategory : BaseBindingModel
    {
        public List<AlertCategory> Categories { get; set; }
        public List<AlertCategoryMODE> CategoryModes { get; set; }
    }

    /// <summary>
    /// Whether a new alert is closed at once by the zone's responsible group, and which group.
    /// </summary>
    public class ServiceResponse_CheckCloseOnAlertCreation : BaseBindingModel
    {
        public bool CloseOnCreation { get; set; }
        public string GroupName { get; set; }
    }
}
