/*
 * Binding model for a place tied to a CustomerId, with City, Address, double Longitude and
 * Latitude, an IsVisible flag and two photo strings.
 */
namespace Crowd.Alerting.Models
{
    public class Place : BaseBindingModel
    {
        public string ID { get; set; }
        public string CustomerId { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public string PlacePhoto { get; set; }
        public bool IsVisible { get; set; }
        public string AbsPlacePhoto { get; set; }
    }
}
