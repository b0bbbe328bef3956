using System.Collections.Generic;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// The information pills of a module (cyberbullying or an information pack).
    /// </summary>
    public class InfoPillsViewModel : BaseViewModel
    {
        AppModule module;
        public AppModule Module
        {
            get { return module; }
            set { SetPropertyChanged(ref module, value); }
        }

        List<AppInformationPill> pillsList;
        public List<AppInformationPill> PillsList
        {
            get { return pillsList; }
            set { SetPropertyChanged(ref pillsList, value); }
        }

        public string TitleModule
        {
            get
            {
                if (Module?.Name == "CYBERBULLYING")
                    return Language.GetStringByKey("CYBERBULLYING_TITLE");
                return Module?.Title;
            }
        }

        public string NewsModuleIcon
        {
            get
            {
                if (Module?.Name == "AIRPORT_SECURITY")
                    return "newspaper_airport_security.svg";
                if (Module?.Name == "CYBERBULLYING")
                    return "cyber_news.svg";
                return "";
            }
        }

        public string TitleNewsModule
        {
            get
            {
                if (Module?.Name == "CYBERBULLYING")
                    return Language.GetStringByKey("CYBERBULLYING_ACTION_INFOPILLS");
                return Language.GetStringByKey($"IP_{Module?.Name}_TitleNews");
            }
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// Does nothing without a module; an invalid answer leaves the list as it was.
        /// </summary>
        public async Task GetInfoPills()
        {
            if (Module == null)
                return;
            using var api = new ApiService();
            var response = await api.GetAllInformationPill(Module.ID);
            if (response != null && response.IsValid && response.Data != null)
                PillsList = response.Data;
        }
    }
}
