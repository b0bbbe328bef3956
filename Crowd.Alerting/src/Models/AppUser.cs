using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// The user's profile as returned by the newer API (GetInfoUser, SetInfoUser).
    /// </summary>
    public class AppUser : BaseBindingModel
    {
        public string ID { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public bool NotificationByEmail { get; set; }
        public bool AdaptiveGPS { get; set; }
        public DateTime? FlagNewsletter { get; set; }
    }
}
