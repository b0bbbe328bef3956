/*
 * Certified user configuration that pairs a name key with its selectable user typologies;
 * NameTranslated localizes the key and appends ": " for use as a label prefix.
 */
using Crowd.Alerting.Services;
using Crowd.Alerting.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringConfigCertUser
    {
        //{"ID":5,"Name":"SAFENET_RADIO_BUTTON_1_H","UserTypology":[{"ID":12,"Name":"SAFENET_USERTIPOLOGY_KEEPALIVE","RequestTime":10,"__invalid_name__LengthView":"10s"}]}
        //MonitoringService.Monitoring_Get_Enabled()
        public int ID { get; set; }
        public string Name { get; set; }
        public string NameTranslated
        {
            get
            {
                return Language.GetStringByKey(Name) + ": ";
            }
        }
        public List<MonitoringConfigUserTypologyApp> UserTypology { get; set; }
    }
}
