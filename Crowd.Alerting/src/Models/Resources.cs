namespace Crowd.Alerting.Models
{
    /// <summary>
    /// An image resource of the catalogue: the picture of kind Typology ("CATEGORY_PIN",
    /// "CATEGORY_PINSMALL", "CATEGORY_IMAGE", "SUBCATEGORY") for the category or sub-category
    /// IDObject, at Level, for active or closed alerts, as base64. Cached to a file as JSON.
    /// </summary>
    public class Resources : BaseBindingModel
    {
        public string ID { get; set; }
        public string IDObject { get; set; }
        public string Typology { get; set; }
        public int Level { get; set; }
        public bool Active { get; set; }
        public string Base64 { get; set; }
    }
}
