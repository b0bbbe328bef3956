namespace Crowd.Alerting.Models
{
    /// <summary>
    /// An extra field a category asks for when an alert is reported.
    /// </summary>
    public class AdditionalInfo : BaseBindingModel
    {
        public string Key { get; set; }
        public string TypeInput { get; set; }
        public bool MandatoryField { get; set; }
    }

    /// <summary>
    /// The value given for one AdditionalInfo field, sent with the new alert.
    /// </summary>
    public class AlertAdditionalInfoCustom : BaseBindingModel
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
