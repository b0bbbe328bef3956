/*
 * Selectable user typology with its request time; IsSelected reports changes through SetProperty
 * so list selection updates bound views.
 */
namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringConfigUserTypologyApp : BaseNotifyModel
    {
        //{"ID":12,"Name":"SAFENET_USERTIPOLOGY_KEEPALIVE","RequestTime":10,"__invalid_name__LengthView":"10s"}
        //MonitoringService.Monitoring_Get_Enabled()

        //Used for return from server, one request for each element in the list
        public static string ValueFixedKeepAlive = "FIXED_COMPANY_REQUESTTIME";
        public int ID { get; set; }
        public string Name { get; set; }
        public int RequestTime { get; set; }
        /// <summary>
        /// Appends an "s" suffix to the time; example: RequestTime 10 gives "10s".
        /// </summary>
        public string LengthView
        {
            get
            {
                return RequestTime + "s";
            }
        }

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
