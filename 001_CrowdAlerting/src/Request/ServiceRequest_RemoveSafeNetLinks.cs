using System;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Annotations;
using Crowd.Alerting.Renderers;
using Crowd.Alerting.Responses;
using Crowd.Alerting.Responses.Annotations;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_RemoveSafeNetLinks : BaseBindingModel
    {
        /// <summary>
        /// Identified by ID alone, with no IDUser as the other link requests carry.
        /// </summary>
        public Guid ID;

    }
}
