namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A point with its address.
    /// </summary>
    public class Location : BaseBindingModel
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
    }
}
