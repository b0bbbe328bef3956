/*
 * An account record holding identity, contact data, activity dates, reliability settings,
 * notification and GPS options, language, and a login token. All members are plain
 * auto-properties.
 */
using System;
using Crowd.Alerting.Models.Monitoring;

namespace Crowd.Alerting.Models
{
    public class User : BaseBindingModel
    {
        public string ID { get; set; }
        public string Phone { get; set; }
        public string PhoneCode { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string UserPhoto { get; set; }
        /// <summary>
        /// These dates are nullable, so a user with no login or alert yet can be represented
        /// without a placeholder date.
        /// </summary>
        public DateTime? RegisterDate { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public DateTime? LastAlertDate { get; set; }
        public string State { get; set; }
        public string LastAddress { get; set; }
        public bool IsContributor { get; set; }
        public int Reliability { get; set; }
        public bool IsAnonimous { get; set; }
        /// <summary>
        /// This filter always has a value, while the e-mail filter below is nullable and may be
        /// unset.
        /// </summary>
        public int ReliabilityLevelFilter { get; set; }
        public int? ReliabilityLevelEmailFilter { get; set; }
        public bool NotificationByEmail { get; set; }
        public bool AdaptiveGPS { get; set; }
        public int CertificationFlag { get; set; }
        public bool DownloadResources { get; set; }
        /// <summary>
        /// Kept alongside the profile fields, so anything that serializes a User also carries this
        /// token.
        /// </summary>
        public string TokenLogin { get; set; }
        public string Lang { get; set; }
        public bool EnableLog { get; set; }
    }
}
