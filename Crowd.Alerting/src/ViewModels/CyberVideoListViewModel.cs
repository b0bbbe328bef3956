/*
 * Loads webinar videos for one app module and splits them into unseen and seen lists. It also
 * derives the screen title, icon and webinar label from the module's name. GetVideoCyber depends
 * on Module being set first and does nothing otherwise.
 */
namespace Crowd.Alerting.ViewModels
{
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Services;
    using MvvmHelpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class CyberVideoListViewModel : BaseViewModel
    {
        private List<TabOption> tabOptions;

        private List<AppWebinar> videoListToView;

        private List<AppWebinar> videoListViewed;

        private AppModule module;

        public void ReBindModel(string obj = "")
        {
            this.SetPropertyChanged(obj);
        }

        public List<TabOption> TabOptions
        {
            get => this.tabOptions;
            set => this.SetPropertyChanged(ref this.tabOptions, value);
        }

        public List<AppWebinar> VideoListToView
        {
            get => this.videoListToView;
            set => this.SetPropertyChanged(ref this.videoListToView, value);
        }

        public List<AppWebinar> VideoListViewed
        {
            get => this.videoListViewed;
            set => this.SetPropertyChanged(ref this.videoListViewed, value);
        }

        public AppModule Module
        {
            get => this.module;
            set => this.SetPropertyChanged(ref this.module, value);
        }

        public string TitleModule
        {
            get
            {
                // "AIRPORT_SECURITY" and every unlisted name both return the module's own title;
                // only "CYBERBULLYING" uses localized text. A null Module gives null.
                if (this.Module?.Name == "AIRPORT_SECURITY")
                {
                    return this.Module?.Title;
                }

                if (this.Module?.Name == "CYBERBULLYING")
                {
                    return Language.GetStringByKey("CYBERBULLYING_TITLE");
                }

                return this.Module?.Title;
            }
        }

        /// <summary>
        /// Only the two known module names map to an icon file; any other name, or a null Module,
        /// gives an empty string.
        /// </summary>
        public string WebinarModuleIcon
        {
            get
            {
                if (this.Module?.Name == "AIRPORT_SECURITY")
                {
                    return "video_airport_security.svg";
                }

                if (this.Module?.Name == "CYBERBULLYING")
                {
                    return "cyber_news.svg";
                }

                return "";
            }
        }

        public string TitleWebinarModule
        {
            get
            {
                // The key is built from the name, so "AIRPORT_SECURITY" looks up
                // "IP_AIRPORT_SECURITY_TitleWebinar".
                if (this.Module?.Name == "AIRPORT_SECURITY")
                {
                    return Language.GetStringByKey("IP_" + this.Module?.Name + "_TitleWebinar");
                }

                if (this.Module?.Name == "CYBERBULLYING")
                {
                    return Language.GetStringByKey("CYBERBULLYING_ACTION_WEBINAR");
                }

                return "";
            }
        }
        /// <summary>
        /// Requests the videos for Module.ID and replaces both lists only when a response arrives;
        /// otherwise the previous lists stay.
        /// </summary>
        public async Task GetVideoCyber()
        {
            if (this.Module != null)
            {
                using (ApiService api = new ApiService())
                {
                    var response = await api.GetAllWebinarVideo(this.Module.ID);

                    if (response != null)
                    {
                        // The split is on AlreadyViewed, so each returned video lands in exactly
                        // one of the two lists.
                        this.VideoListToView = response.Data.Where(x => !x.AlreadyViewed).ToList();
                        this.VideoListViewed = response.Data.Where(x => x.AlreadyViewed).ToList();
                    }
                }
            }
        }
    }
}
