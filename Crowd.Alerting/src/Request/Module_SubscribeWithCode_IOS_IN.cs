/*
 * Describes an iOS in-app purchase for a module: start and end dates plus product id, transaction
 * id and signature.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class Module_SubscribeWithCode_IOS_IN : BaseBindingModel
    {
        public int IdModule { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string InAppProductId { get; set; }
        public string InAppTransactionId { get; set; }
        public string InAppSignature { get; set; }
    }
}
