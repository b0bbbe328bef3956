/*
 * A selectable language whose icon is kept as Base64 text.
 */
using Newtonsoft.Json;
using System;

namespace Crowd.Alerting.Models
{
    public class Languages : BaseBindingModel
    {
        public Guid ID { get; set; }

        public string Description { get; set; }

        public string Base64Ico { get; set; }

        public bool CurrentLanguage { get; set; }

        /// <summary>
        /// Excluded from JSON. Each read builds a new ImageSource whose stream factory decodes
        /// Base64Ico only when the stream is opened, so invalid Base64 fails at that point.
        /// </summary>
        [JsonIgnore]
        public Xamarin.Forms.ImageSource ImageSource
        {
            get
            {
                return Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(Base64Ico)));
            }
        }
    }
}
