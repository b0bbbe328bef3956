/*
 * Backs the start page of an information-pack module: the Module setter notifies, and every other
 * display property is derived from Module on each read. Icon file names exist only for the
 * AIRPORT_SECURITY module name, and the localized titles and descriptions are looked up with keys
 * built from the module name.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using System;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
    public class StartInformationPackModuleViewModel : BaseViewModel
    {
        private AppModule module;
        public AppModule Module
        {
            get
            {
                return module;
            }
            set
            {
                SetPropertyChanged(ref module, value);
            }
        }

        public string TitleModule => Module?.Title;
        public string IconModule
        {
            get
            {
                // Only this name maps to an icon; any other name, or a null Module, gives an empty
                // string.
                if (Module?.Name == "AIRPORT_SECURITY")
                    return "airport_security.svg";
                return "";
            }
        }
        public string NewsModuleIcon
        {
            get
            {
                if (Module?.Name == "AIRPORT_SECURITY")
                    return "newspaper_airport_security.svg";
                return "";
            }
        }
        public string WebinarModuleIcon
        {
            get
            {
                if (Module?.Name == "AIRPORT_SECURITY")
                    return "video_airport_security.svg";
                return "";
            }
        }

        /// <summary>
        /// The key is built from the module name, so AIRPORT_SECURITY gives
        /// "IP_AIRPORT_SECURITY_DescWebinar", and a null Module gives "IP__DescWebinar".
        /// </summary>
        public string DescWebinarModule => Language.GetStringByKey($"IP_{Module?.Name}_DescWebinar"); 
        public string DescNewsModule => Language.GetStringByKey($"IP_{Module?.Name}_DescNews"); 
        public string TitleWebinarModule => Language.GetStringByKey($"IP_{Module?.Name}_TitleWebinar"); 
        public string TitleNewsModule => Language.GetStringByKey($"IP_{Module?.Name}_TitleNews"); 

        /// <summary>
        /// The derived properties have no setters, so after Module changes this lets callers
        /// re-notify them by name.
        /// </summary>
        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// Same request as in the cyberbullying page: the id is wrapped in the request object and
        /// the reply's Data flag is returned.
        /// </summary>
        public async Task<bool> SubscribeToTrialModuleForZone(int idModule)
        {
            using (var service = new ApiService())
            {
                Module_SubscribeToTrialModuleForZone_IN param = new Module_SubscribeToTrialModuleForZone_IN()
                {
                    IdModule = idModule
                };
                var result = await service.SubscribeToTrialModuleForZone(param);
                return result.Data;
            }
        }
    }
}
