/*
 * Start-up settings for a user, covering download and GPS flags, an alert display limit, and
 * acceptance dates. The file also holds a pair of counters and a wrapper that pairs these settings
 * with the User.
 */
using System;

namespace Crowd.Alerting.Models
{
    public class UserResourcers : BaseBindingModel
    {
        public bool DownloadResources { get; set; }
        public bool DownloadParameters { get; set; }
        public bool DownloadTranslations { get; set; }
        public bool BackgroundGPS { get; set; }
        public int AlertShowLimit { get; set; }

        /// <summary>
        /// Nullable dates act as flags here: null means not set, and a value records when it was
        /// set.
        /// </summary>
        public DateTime? FlagPersonalDataProtection { get; set; }
        public DateTime? FlagTermsOfUse { get; set; }
        public DateTime? FlagLicenseRestriction { get; set; }

        /// <summary>
        /// Nullable, so it holds three states: true, false, or not known.
        /// </summary>
        public Boolean? AlreadyRateApp { get; set; }
    }

    public class NumCommunicationAlert : BaseBindingModel
    {
        public int NumOfCommunication { get; set; }
        public int NumOfAlert { get; set; }
    }

    /// <summary>
    /// Has no base model, unlike its two members' types.
    /// </summary>
    public class UserInfoStartUp
    {
        public UserResourcers UserResource { get; set; }
        public User UserInfo { get; set; }
    }

}
