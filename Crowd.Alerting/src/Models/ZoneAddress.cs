/*
 * A zone address whose latitude and longitude are stored as strings, so callers must parse them.
 */
namespace Crowd.Alerting.Models
{
    public class ZoneAddress
    {
        public string GeolocType { get; set; }
        public string Address { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
    }
}
