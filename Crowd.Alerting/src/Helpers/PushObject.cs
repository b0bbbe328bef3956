using Crowd.Alerting.Models;
using System;

namespace Crowd.Alerting.Helpers
{
    /// PUSH Objects
    public class PushObject : BaseBindingModel, ICloneable
    {
        /// <summary>
        /// Names of the kinds of push the server can send, resolved from AlertType by Type().
        /// </summary>
        public enum PushType
        {
            NEWS,
            POSITION,
            LOGOUT,
            GENERIC,
            ALERT,
            VEHICLE,
            MONITORING_ALL,
            MONITORING_ERROR,
            MONITORING_ALERT,
            SAFENETLINK,
            REQUESTSERVICE,
            WEBINAR,
            EMPTY,
            COMMUNICATION,
            GAME
        }

        public string Message = "";
        public string AlertType = "";
        public string IDUser = "";
        public string IDObject = "";

        public PushObject() { }
        public PushObject(string messageBody, string messageTitle, string messageType, string messageIdObject, string messageIdUser)
        {
            Message = messageBody;
            AlertType = messageType;
            IDObject = messageIdObject;
            IDUser = messageIdUser;
        }

        /// <summary>
        /// Matching ignores case under the current culture, so "alert" and "Alert" both give ALERT.
        /// </summary>
        public PushType Type()
        {
            // Null or empty AlertType returns GENERIC here, so the EMPTY check further down is
            // never reached.
            if (string.IsNullOrEmpty(AlertType))
                return PushType.GENERIC;

            if (string.Equals(AlertType, "NEWS", StringComparison.CurrentCultureIgnoreCase))
                return PushType.NEWS;

            if (string.Equals(AlertType, "COMMUNICATION", StringComparison.CurrentCultureIgnoreCase))
                return PushType.COMMUNICATION;

            if (string.Equals(AlertType, "GAME", StringComparison.CurrentCultureIgnoreCase))
                return PushType.GAME;

            if (string.Equals(AlertType, "POSITION", StringComparison.CurrentCultureIgnoreCase))
                return PushType.POSITION;

            if (string.Equals(AlertType, "ALERT", StringComparison.CurrentCultureIgnoreCase))
                return PushType.ALERT;

            if (string.Equals(AlertType, "LOGOUT", StringComparison.CurrentCultureIgnoreCase))
                return PushType.LOGOUT;

            if (string.Equals(AlertType, "VEHICLE", StringComparison.CurrentCultureIgnoreCase))
                return PushType.VEHICLE;

            if (string.Equals(AlertType, "MONITORING_ALL", StringComparison.CurrentCultureIgnoreCase))
                return PushType.MONITORING_ALL;

            if (string.Equals(AlertType, "MONITORING_ERROR", StringComparison.CurrentCultureIgnoreCase))
                return PushType.MONITORING_ERROR;

            if (string.Equals(AlertType, "MONITORING_ALERT", StringComparison.CurrentCultureIgnoreCase))
                return PushType.MONITORING_ALERT;

            if (string.Equals(AlertType, "SAFENETLINK", StringComparison.CurrentCultureIgnoreCase))
                return PushType.SAFENETLINK;

            if (string.Equals(AlertType, "REQUESTSERVICE", StringComparison.CurrentCultureIgnoreCase))
                return PushType.REQUESTSERVICE;

            if (string.Equals(AlertType, "WEBINAR", StringComparison.CurrentCultureIgnoreCase))
                return PushType.WEBINAR;

            if (string.Equals(AlertType, "", StringComparison.CurrentCultureIgnoreCase))
                return PushType.EMPTY;

            return PushType.GENERIC;
        }

        /// <summary>
        /// Returns a field-by-field copy of the four string fields.
        /// </summary>
        public object Clone()
        {
            return new PushObject()
            {
                AlertType = this.AlertType,
                IDObject = this.IDObject,
                IDUser = this.IDUser,
                Message = this.Message
            };
        }
    }
}
