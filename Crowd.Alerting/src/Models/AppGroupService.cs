/*
 * Holds one service entry of a group, keyed by ID and IDGroup. Title and Description are not
 * stored: each read passes TitleKey or DescriptionKey to Language.GetStringByKey, so the text is
 * looked up again on every access.
 */
using Crowd.Alerting.Helpers;
using System;


namespace Crowd.Alerting.Models
{
    public class AppGroupService
    {
        public int ID { get; set; }

        public Guid IDGroup { get; set; }

        public string Typology { get; set; }

        public string Name { get; set; }

        public string TitleKey { get; set; }

        public string DescriptionKey { get; set; }

        public string Title
        {
            get
            {
                return Language.GetStringByKey(TitleKey);
            }
        }

        public string Description
        {
            get
            {
                return Language.GetStringByKey(DescriptionKey);
            }
        }
    }
}
