/*
 * Sends user id and coordinates as strings; the address object is a public field, not a property.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_GetCertifiedPosition : BaseBindingModel
    {
        public ServiceRequest_AddressGeoloc AddressInfo;
        public string IdUser { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
    }
}
