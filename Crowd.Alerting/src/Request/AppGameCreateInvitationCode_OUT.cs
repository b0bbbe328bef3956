/*
 * Returns an invitation both as a link string and a Guid code.
 */
using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Request
{
    public class AppGameCreateInvitationCode_OUT : BaseBindingModel
    {
        public string InvitationLink { get; set; }
        public Guid InvitationCode { get; set; }
    }
}
