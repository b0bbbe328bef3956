namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A zone the user follows: a named point with its address. The empty Guid as ID marks a
    /// placeholder row.
    /// </summary>
    public class UserArea : BaseBindingModel
    {
        public string ID { get; set; }
        public string Area { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
