namespace Crowd.Alerting.Models
{
    /// <summary>
    /// One step of an onboarding tutorial; FunctionalityKey names the tutorial ("GENERAL",
    /// "MY_ZONE", a module name) and StepOrder its place in it.
    /// </summary>
    public class AppOnboarding : BaseBindingModel
    {
        public int ID { get; set; }
        public string FunctionalityKey { get; set; }
        public int StepOrder { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }
}
