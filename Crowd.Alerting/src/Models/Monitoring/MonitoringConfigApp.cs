/*
 * Monitoring configuration as received from the server, plus derived helpers for the display name,
 * the user typology mode and the effective request time. NotifyTo, NotifyWhen and
 * ConfigCertifiedUserTypology stay strings, and callers compare them against the nested enums'
 * names through ToString.
 */
using Crowd.Alerting.Services;
using Crowd.Alerting.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Crowd.Alerting.Models.Monitoring
{
    public class MonitoringConfigApp
    {
        //{"__invalid_name__ID":7,"Name":"SAFENET_RADIO_BUTTON_1_H","RequestTime":null,"Code":false,"Cyclic":false,"GPSTime":30,"EnableConsole":false,"NotifyTo":"LINK","NotifyWhen":"ALL","ConfigCertifiedUserTypology":"NONE","LinkInfo":null,"DescriptionInfo":null,"TitleInfo":null,"UserTypology":[],"DefineUserTipology":false,"ConfigRoles":[],"RealRequestTime":null}
        //MonitoringService.Monitoring_Get_Enabled()
        public int ID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// A null value defers to the user typology list; see RealRequestTime.
        /// </summary>
        public int? RequestTime { get; set; }
        public bool Code { get; set; }
        public bool Cyclic { get; set; }
        public int GPSTime { get; set; }
        public bool EnableConsole { get; set; }
        public enum ConfigCertifiedUserTypologyValues
        {
            BA_MULTIPLE,
            B_SINGLE,
            NONE
        }

        public enum NotifiyToValues
        {
            LINK,
            NEAR,
            NONE
        }
        public enum NotifyWhenValues
        {
            ALL,
            ERROR
        }
        public string NotifyTo { get; set; }//LINK or NEAR
        public string NotifyWhen { get; set; }//ALL or ERROR
        public string ConfigCertifiedUserTypology { get; set; }//BA_MULTIPLE or B_SINGLE or NONE
        /// <summary>
        /// A non-empty TitleInfo overrides the localized Name; an empty string counts as missing.
        /// </summary>
        public string NameReal
        {
            get
            {
                if (string.IsNullOrEmpty(TitleInfo))
                    return Language.GetStringByKey(Name);
                else return TitleInfo;
            }
        }

        public string LinkInfo { get; set; }
        public string DescriptionInfo { get; set; }
        //MonitoringService.Monitoring_Get_Info()
        public string TitleInfo { get; set; }
        public List<MonitoringConfigUserTypologyApp> UserTypology { get; set; }//For certUser

        /// <summary>
        /// Computed from ConfigCertifiedUserTypology: only BA_MULTIPLE gives true; B_SINGLE, NONE
        /// or any other text give false.
        /// </summary>
        public bool DefineUserTipology
        {
            get
            {
                return ConfigCertifiedUserTypology == ConfigCertifiedUserTypologyValues.BA_MULTIPLE.ToString();
            }
        }

        public List<MonitoringConfigRoleApp> ConfigRoles { get; set; }//For alert

        /// <summary>
        /// The effective request time is RequestTime when it is set. Otherwise, when UserTypology
        /// has exactly one entry, that entry's RequestTime is used; in every other case the result
        /// is null. Example: RequestTime null with UserTypology [{RequestTime:10}] gives 10; with
        /// no entries or two entries it gives null.
        /// </summary>
        public int? RealRequestTime
        {
            get
            {
                if (RequestTime == null)
                {
                    if (UserTypology != null && UserTypology.Count == 1)
                    {
                        var usertipology = UserTypology.FirstOrDefault();
                        // Covers a list whose single element is null.
                        if (usertipology == null)
                            return null;
                        else
                            return usertipology.RequestTime;
                    }
                    return null;
                }
                else return RequestTime;
            }
        }
    }

}
