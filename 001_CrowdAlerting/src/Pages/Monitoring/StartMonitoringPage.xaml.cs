using System;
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
        }

        private void Start_Clicked(object sender, EventArgs e)
        {
            if (monitoringConfig != null)
                App.DoMonitoringConfigPage(monitoringConfig, ViewModel.TitleMonitoring);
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
