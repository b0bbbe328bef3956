/*
 * Targets one service request by integer id with an Action string and a list of string key-value
 * pairs for extra values.
 */
using System;
using System.Collections.Generic;
using Crowd.Alerting.Models;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;

namespace Crowd.Alerting.Request
{
    public class ServiceRequest_RequestServiceChangeStatus : BaseBindingModel
    {
        public int IdRequestService { get; set; }
        public string Action { get; set; }
        public List<KeyValue<string,string>> AdditionalValues { get; set; }
    }
}
