using MvvmHelpers;
using Newtonsoft.Json;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Bindable model with SetProperty/OnPropertyChanged; the JSON round trip also converts one
    /// model into another with the same members.
    /// </summary>
    public class BaseNotifyModel : ObservableObject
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
