using System;
using System.Linq;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    /// <summary>
    /// Introduction to a trip function ("SEGUIMI" / "SEGUIMI+"); its button opens the trip setup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartMonitoringPage : BaseContentPage
    {
        StartMonitoringViewModel ViewModel;
        readonly MonitoringConfigApp monitoringConfig;
        readonly string functionKey;

        public StartMonitoringPage(MonitoringConfigApp config, string functionKey, string title)
        {
            InitializeComponent();
            monitoringConfig = config;
            this.functionKey = functionKey;
            BindingContext = ViewModel = new StartMonitoringViewModel();
            ViewModel.TitleMonitoring = title;
            // Without a configuration for the user's area the trip cannot be set up.
            ViewModel.DisableFunction = config == null;
            lblTitleInfo.Text = config?.TitleInfo ?? "";
            lblDescriptionInfo.Text = config?.DescriptionInfo ?? "";
            ViewModel.ReBindModel("");
            lblLinks.IsVisible = config?.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString();
        }

        private async void Start_Clicked(object sender, EventArgs e)
        {
            if (monitoringConfig == null)
                return;
            // As in MonitoringConfigPage: a trip followed by trusted contacts needs an approved link
            // where the user is followed, unless a MONITOR role or a console follows it.
            if (monitoringConfig.NotifyTo == MonitoringConfigApp.NotifiyToValues.LINK.ToString() && !monitoringConfig.EnableConsole
                && !(monitoringConfig.ConfigRoles?.Any(x => x.Typology == MonitoringConfigRoleApp.TipologyValues.MONITOR.ToString()) ?? false)
                && !(App.MonitoringLinks?.Any(x => x.Status == SafeNetLink.StatusValues.APPROVED.ToString() && x.UserIdFollowed.HasValue && x.UserIdFollowed.Value == Guid.Parse(Settings.UserLoggedIn.ID)) ?? false))
            {
                await DisplayAlert(Language.GetStringByKey("MONITORING_CONFIG_TITLE_MSG_DEFINELINKS"), Language.GetStringByKey("MONITORING_CONFIG_MSG_DEFINELINKS"), "OK");
                App.DoSafeNetLinks();
                return;
            }
            App.DoMonitoringConfigPage(monitoringConfig, ViewModel.TitleMonitoring);
        }

        private void Links_Tapped(object sender, EventArgs e)
        {
            App.DoSafeNetLinks();
        }

        private void TopBar_OnRightItemClicked(object sender, EventArgs e)
        {
            App.DoOnboaringPage(ViewModel.TitleMonitoring, functionKey);
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
