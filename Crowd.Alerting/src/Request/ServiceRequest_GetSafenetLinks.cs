/*
 * Carries only a user Guid, as a public field.
 */
using System;
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_GetSafenetLinks : BaseBindingModel
    {
        public Guid IDUser;
    }
}
