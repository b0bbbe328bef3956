/*
 * Holds the same address, email and FlagNewsletter fields as
 * ServiceRequest_UserPostSetAddressEmailUser_IN, plus Name, Surname and Username, so one request
 * carries both profile and address data.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class UserPostSetInfoUser_IN : BaseBindingModel
    {
        public string Address { get; set; }
        public string ShortName { get; set; }
        public string Administrative_area_level_1 { get; set; }
        public string Administrative_area_level_2 { get; set; }
        public string Administrative_area_level_3 { get; set; }
        public string Locality { get; set; }
        public string Neighborhood { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Typed as a nullable DateTime rather than a bool.
        /// </summary>
        public DateTime? FlagNewsletter { get; set; }
    }
}
