/*
 * A single letter option whose IsSelected changes are reported through the base SetProperty,
 * keeping bound selection state current.
 */
using Crowd.Alerting.Services;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringLetter : BaseNotifyModel
    {
        public string Letter { get; set; }
        
        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }
    }
}
