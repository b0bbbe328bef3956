/*
 * Binding model for one contact: Id, phone Number and Name.
 */
namespace Crowd.Alerting.Models
{
    public class PhoneContact : BaseBindingModel
    {
        public string Id { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }
    }
}
