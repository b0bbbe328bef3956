namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Request for the cyberbullying emergency service, filled in by the form and sent by e-mail
    /// through the server.
    /// </summary>
    public class EmergencyCyberRequest : BaseBindingModel
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
    }
}
