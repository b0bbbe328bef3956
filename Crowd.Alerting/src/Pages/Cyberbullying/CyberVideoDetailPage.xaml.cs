using System;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Cyberbullying
{
    /// <summary>
    /// One webinar video: its text and a play button; playing it marks it viewed.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CyberVideoDetailPage : BaseContentPage
    {
        CyberVideoDetailViewModel ViewModel;

        public CyberVideoDetailPage(AppWebinar video)
        {
            InitializeComponent();
            BindingContext = ViewModel = new CyberVideoDetailViewModel();
            ViewModel.VideoWebinar = video;
            ViewModel.PlayButtonCommand = new Command(Play);
            ViewModel.ReBindModel("");
        }

        async void Play()
        {
            if (string.IsNullOrEmpty(ViewModel.VideoWebinar?.VideoUrl))
                return;
            webViewVideo.Source = new UrlWebViewSource { Url = ViewModel.VideoWebinar.VideoUrl };
            ViewModel.IsVideoStarted = true;
            ViewModel.IsVideoPlaying = true;
            if (ViewModel.IsFirstPlay)
            {
                ViewModel.IsFirstPlay = false;
                await ViewModel.SetVideoViewed();
            }
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
