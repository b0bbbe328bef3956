/*
 * Plain holder for a latitude and longitude pair stored as doubles.
 */
namespace Crowd.Alerting.Interface
{
    public class LocationResult
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

    }

}
