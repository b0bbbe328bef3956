using System.Collections.Generic;
using Crowd.Alerting.Helpers;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A status change the operator may apply to a service request, with the fields it asks for.
    /// </summary>
    public class MRequestServiceActionAvailable : BaseBindingModel
    {
        public string ActionKey { get; set; }
        public List<MRequestServiceActionAvailableAdditional> Additional { get; set; }

        public string StatusKeyTranslated => Language.GetStringByKey(ActionKey);
    }

    /// <summary>
    /// One input field of an action: a text, a text area or a combo of KeyComboValues.
    /// </summary>
    public class MRequestServiceActionAvailableAdditional : BaseBindingModel
    {
        public enum Type
        {
            TEXT,
            TEXTAREA,
            COMBO
        }

        public string Key { get; set; }
        public string TypeInput { get; set; }
        public int? MaxChar { get; set; }
        public bool MandatoryField { get; set; }
        public List<KeyValue<int?, string>> KeyComboValues { get; set; }
    }
}
