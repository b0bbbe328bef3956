using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// One information pill. Module is null when the pill is opened from a notification.
    /// </summary>
    public class InfoPillDetailViewModel : BaseViewModel
    {
        AppInformationPill pillInfo;
        public AppInformationPill PillInfo
        {
            get { return pillInfo; }
            set { SetPropertyChanged(ref pillInfo, value); }
        }

        AppModule module;
        public AppModule Module
        {
            get { return module; }
            set { SetPropertyChanged(ref module, value); }
        }

        /// <summary>
        /// Without a module (from a notification) the pill belongs to the cyberbullying module.
        /// </summary>
        public string TitleModule
        {
            get
            {
                if (Module == null || Module.Name == "CYBERBULLYING")
                    return Language.GetStringByKey("CYBERBULLYING_TITLE");
                return Module.Title;
            }
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }
    }
}
