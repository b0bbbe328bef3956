/*
 * Xamarin.Forms page that loads its XAML layout, then uses a new MonitoringViewModel as its
 * binding context.
 */
using System;
using Crowd.Alerting.Controls;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Monitoring
{
    public partial class MonitoringPageXTest : BaseContentPage
    {
        MonitoringViewModel ViewModel;

        public MonitoringPageXTest()
        {
            InitializeComponent();

            // The same instance goes into the field and the BindingContext, so code can reach the
            // bound data through the typed field.
            BindingContext = ViewModel = new MonitoringViewModel();
        }

        void BtnNO_Clicked(object sender, EventArgs e)
        {
        }

        void BtnYes_Clicked(object sender, EventArgs e)
        {
        }
    }
}
