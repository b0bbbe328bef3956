using Newtonsoft.Json;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Base of the models and DTOs exchanged with the server: change notification from BaseNotify
    /// plus the JSON round trip used to persist them in the settings.
    /// </summary>
    public class BaseBindingModel : BaseNotify
    {
        public static T FromJsonString<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
