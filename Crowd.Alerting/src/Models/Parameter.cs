/*
 * Binding model for one key/value setting, with InApp and IsDeleted flags and a free-text Note.
 */
namespace Crowd.Alerting.Models
{
    public class Parameter : BaseBindingModel
    {
        public string ParameterKey { get; set; }

        public string ParameterValue { get; set; }

        public string ID { get; set; }

        public bool InApp { get; set; }

        public bool IsDeleted { get; set; }

        public string Note { get; set; }
    }
}
