
/*
 * A user's vehicle with a name and photo references. Each photo has a plain form and an
 * Abs-prefixed form, the same pairing that SAFE_AlertDetail uses.
 */
namespace Crowd.Alerting.Models
{
    public class UserVehicle : BaseBindingModel
    {
        public string ID { get; set; }
        public string IDUser { get; set; }
        public string VehicleName { get; set; }
        public string VehiclePhoto { get; set; }
        public string VehiclePlatePhoto { get; set; }
        public string AbsVehiclePhoto { get; set; }
        public string AbsVehiclePlatePhoto { get; set; }
    }
}
