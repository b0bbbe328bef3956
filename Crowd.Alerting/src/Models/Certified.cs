using System;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// The certified role of the logged-in user (operator of a group), if any.
    /// </summary>
    public class CertifiedUserRole : BaseBindingModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// The certified user's working state and group.
    /// </summary>
    public class CertifiedUserMobile : BaseBindingModel
    {
        public string IdUser { get; set; }
        public bool? IsWorking { get; set; }
        public bool WithWorkShifts { get; set; }
        public string CertifiedUserRoleImage { get; set; }
        public string GroupCertfiedName { get; set; }
    }

    /// <summary>
    /// Last known position of another certified user, shown as a pin on the map.
    /// </summary>
    public class CertifiedUserPosition : BaseBindingModel
    {
        public Guid IdUser { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public DateTime? LastPositionDate { get; set; }
    }
}
