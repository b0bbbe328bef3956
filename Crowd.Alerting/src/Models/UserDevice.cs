/*
 * Links a device token and operating system to a user, with insert and update audit fields and a
 * deletion flag.
 */
using System;

namespace Crowd.Alerting.Models
{
    public class UserDevice : BaseBindingModel
    {
        public string ID { get; set; }
        public string DeviceToken { get; set; }
        public string IDUser { get; set; }
        public string OperativeSystem { get; set; }
        public DateTime InsertDate { get; set; }
        public string InsertUser { get; set; }
        public DateTime UpdateDate { get; set; }
        public string UpdateUser { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Held separately from IDUser; nothing here keeps the two in step.
        /// </summary>
        public User User { get; set; }
    }
}
