/*
 * Binding model for one label: a LabelKey and its LabelValue, tagged with Language and
 * LanguageDescr.
 */
namespace Crowd.Alerting.Models
{
    public class LanguageLabel : BaseBindingModel
    {
        public string Language { get; set; }

        public string LanguageDescr { get; set; }

        public string ID { get; set; }

        public string LabelKey { get; set; }

        public string LabelValue { get; set; }
    }
}
