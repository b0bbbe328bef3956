/*
 * Binding model for a phone prefix entry whose fields are all plain strings.
 */
namespace Crowd.Alerting.Models
{
    public class PhonePrefix  :  BaseBindingModel
    {
        public string ID { get; set; }

        public string FullPrefix { get; set; }
        public string LangCode { get; set; }

        public string PhonePrefix1 { get; set; }
        public string NationalSecurityNumber { get; set; }
    }
}
