/*
 * Shows the trips the user follows and keeps them current. The constructor fills the view model's
 * list, then Inizialize loads a warning sound, starts the Android foreground service and starts a
 * five-second timer. Each tick fetches the followed trips again on the UI thread, rebuilds the
 * list and beeps for each running trip that flags an alert. A trip's position button opens its
 * last follower position in an external map. Closing trips until none remain calls ClosePage,
 * which stops the service and timer before popping the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Interface;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.ViewModels;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Crowd.Alerting.Services.Constants;

namespace Crowd.Alerting.Pages.Monitoring
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonitoringFollowerPage : BaseContentPage
    {
        private MonitoringViewModel ViewModel;

        private Plugin.SimpleAudioPlayer.ISimpleAudioPlayer player;

        private PushObject ObjPush;

        /// <summary>
        /// Drives the periodic refresh; Inizialize creates it and ClosePage stops it.
        /// </summary>
        private SAFENETTimer timerUpdateFollow;

        public MonitoringFollowerPage(List<MonitoringAppView> followedMonitoring, PushObject objPush = null)
        {
            InitializeComponent();
            BindingContext = ViewModel = new MonitoringViewModel();
            this.ViewModel.MonitoringFollowed = new System.Collections.ObjectModel.ObservableCollection<MonitoringAppView>(followedMonitoring);
            ObjPush = objPush;
            Inizialize();
        }

        void Inizialize()
        {
            // Marks this page as current app-wide before the first timer tick runs.
            App.CurrentPage = PageType.MONITORING;
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The sound is a resource embedded in the App assembly, and it is loaded once so each
            // alert only needs to call Play.
            var audioStream = assembly.GetManifestResourceStream("Crowd.Alerting.Sounds.beep_warning.mp3");
            player = CrossSimpleAudioPlayer.Current;
            player.Load(audioStream);
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IForegroundService>().StartService1SAFENET();
            }
            // A repeat call restarts the existing timer instead of creating a second one.
            if (timerUpdateFollow == null)
            {
                System.Action action = () =>
                {
                    // The tick replaces the bound collection, so the work is posted to the UI
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.BackgroundFollowerUpdate();
                    });
                };
                timerUpdateFollow = new SAFENETTimer(TimeSpan.FromSeconds(5), action, "");
                this.timerUpdateFollow.Start(true, true);
            }
            else
            {
                timerUpdateFollow.Stop();
                timerUpdateFollow.Start(true, true);
            }
        }

        private async void BackgroundFollowerUpdate()
        {
            List<MonitoringApp> tripsUpdated = await MonitoringViewModel.GetFollowedMonitoring();
            // A null or empty reply leaves the shown list as it is.
            if (tripsUpdated != null && tripsUpdated.Count > 0)
            {
                ViewModel.MonitoringFollowed = new System.Collections.ObjectModel.ObservableCollection<MonitoringAppView>(tripsUpdated.Select(x => x.ConvertTOView()).ToList());
                foreach (var trip in ViewModel.MonitoringFollowed)
                {
                    // Play is reached once for each qualifying trip in a tick, and PlaySoundAlert
                    // stays silent unless App.IsFourground is set.
                    if (!trip.Ended && trip.ViewAlert) { PlaySoundAlert(); }
                    trip.UpdateUI();
                }
            }
        }

        private void PlaySoundAlert()
        {
            if (App.IsFourground)
            {
                player.Play();
            }
        }

        public void ViewPosition_Click(object sender, EventArgs e)
        {
            var objButton = (sender as View)?.BindingContext;
            if (objButton is MonitoringAppView trip)
            {
                // The lookup runs off the UI thread, so the click handler returns at once.
                Task.Run(() => GetFollowerPositionAndGO(trip.ID));
            }
        }

        private async Task GetFollowerPositionAndGO(int tripID)
        {
            MonitoringPositionApp followerLastPosition = await MonitoringViewModel.GetLastFollowerPosition(tripID);
            if (followerLastPosition != null)
            {
                // Passing null as the address makes NavigateToexternalMap use its coordinate
                // branch.
                NavigateToexternalMap(Convert.ToDouble(followerLastPosition.Latitude), Convert.ToDouble(followerLastPosition.Longitude), null);
            }
        }

        void NavigateToexternalMap(double LAT, double LON, string add)
        {
            // Any exception from the maps plugin is discarded, so a failed launch leaves the page
            // unchanged.
            try
            {
                if (!string.IsNullOrEmpty(add))
                    CrossExternalMaps.Current.NavigateTo("1SAFENet", add, "", "", "", "", "", NavigationType.Walking);
                else
                    CrossExternalMaps.Current.NavigateTo("1SAFENet", LAT, LON, NavigationType.Walking);
            }
            catch (Exception) { }
        }

        private async Task ClosePage()
        {
            // As MonitoringFunctionPage.ClosePage: the service started in Inizialize ends with the page.
            if (Device.RuntimePlatform == "Android")
            {
                DependencyService.Get<IForegroundService>().StopService1SAFENET();
            }
            timerUpdateFollow?.Stop();
            await Navigation.PopModalAsync();
        }

        private async void CloseFollowingTrip(object sender, EventArgs e)
        {
            var objButton = (sender as View)?.BindingContext;
            if (objButton is MonitoringAppView trip)
            {
                // The trip is removed from the view before the server call, and it stays removed
                // even if CloseFollowMonitoring returns false.
                var tripsUpdated = ViewModel.MonitoringFollowed.ToList();
                tripsUpdated.Remove(trip);
                ViewModel.MonitoringFollowed = new System.Collections.ObjectModel.ObservableCollection<MonitoringAppView>(tripsUpdated);
                if (await MonitoringViewModel.CloseFollowMonitoring(trip.ID))
                {
                    // The page closes only when the server confirms and no followed trip remains.
                    if (!tripsUpdated.Any()) { await ClosePage(); }
                }
            }
        }
    }
}
