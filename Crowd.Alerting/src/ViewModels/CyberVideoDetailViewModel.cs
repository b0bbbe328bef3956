/*
 * Holds the state of one webinar video screen: the webinar itself, playback flags and a play
 * command assigned from outside, and it marks the video as viewed on the server. IsFirstPlay
 * starts true while the other flags start false.
 */
namespace Crowd.Alerting.ViewModels
{
    using Crowd.Alerting.Helpers;
    using Crowd.Alerting.Models;
    using Crowd.Alerting.Request;
    using Crowd.Alerting.Services;
    using MvvmHelpers;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class CyberVideoDetailViewModel : BaseViewModel
    {
        private AppWebinar videoWebinar;
        private bool isVideoStarted;
        private bool isVideoPlaying;
        private bool isFirstPlay = true;

        private ICommand playButtonCommand;

        public void ReBindModel(string obj = "")
        {
            this.SetPropertyChanged(obj);
        }

        public AppWebinar VideoWebinar
        {
            get => this.videoWebinar;
            set => this.SetPropertyChanged(ref this.videoWebinar, value);
        }

        public bool IsVideoStarted
        {
            get => this.isVideoStarted;
            set => this.SetPropertyChanged(ref this.isVideoStarted, value);
        }

        public bool IsVideoPlaying
        {
            get => this.isVideoPlaying;
            set => this.SetPropertyChanged(ref this.isVideoPlaying, value);
        }

        public bool IsFirstPlay
        {
            get => this.isFirstPlay;
            set => this.SetPropertyChanged(ref this.isFirstPlay, value);
        }

        public ICommand PlayButtonCommand
        {
            get => this.playButtonCommand;
            set => this.SetPropertyChanged(ref this.playButtonCommand, value);
        }

        /// <summary>
        /// Calls the API only when a webinar is set and not yet viewed. It returns the server's
        /// flag, or false when the call is skipped or the response is null. A second call for a
        /// viewed video therefore returns false without a request.
        /// </summary>
        public async Task<bool> SetVideoViewed()
        {
            if (this.VideoWebinar != null && !this.VideoWebinar.AlreadyViewed)
            {
                using (ApiService api = new ApiService())
                {
                    var response = await api.SetWebinarViewed(new WebinarSetWebinarViewed_IN
                    {
                        IdWebinar = this.VideoWebinar.IDWebinar,
                    });

                    if (response != null)
                    {
                        if (response.Data)
                        {
                            // Updating the local flag makes later calls skip the request for this
                            // webinar.
                            this.VideoWebinar.AlreadyViewed = true;
                        }

                        return response.Data;
                    }
                }
            }

            return false;
        }
    }
}
