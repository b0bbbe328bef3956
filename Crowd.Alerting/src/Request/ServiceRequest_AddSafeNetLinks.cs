/*
 * Public fields, not properties, carry a user Guid and a phone string.
 */
using System;
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_AddSafeNetLinks : BaseBindingModel
    {
        public Guid IDUser;
        public string PhoneUser;
    }
}
