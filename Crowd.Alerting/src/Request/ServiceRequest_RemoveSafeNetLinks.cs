/*
 * Carries one Guid field, ID, naming the link to remove.
 */
using System;
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_RemoveSafeNetLinks : BaseBindingModel
    {
        public Guid ID;

    }
}
