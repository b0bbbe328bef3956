
/*
 * A stored position of a user, marked when it is the latest one. It uses float coordinates and
 * lowercase property names.
 */
namespace Crowd.Alerting.Models
{
    public class UserPositions : BaseBindingModel
    {
        public string ID { get; set; }
        public string IDUser { get; set; }
        public float longitude { get; set; }
        public float latitude { get; set; }
        public bool isLastPosition { get; set; }
        public User User { get; set; }
    }
}
