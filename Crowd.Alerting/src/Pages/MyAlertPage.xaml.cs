/*
 * Shows a list of alerts that the view model loads in pages, fetching the first batch in the
 * background when the page is built and more when the scroll view reaches its bottom or the
 * load-more control is tapped. Tapping an alert puts its ID in App.PinForAbsolute and opens
 * AlertPage modally.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;

namespace Crowd.Alerting.Pages
{
    public partial class MyAlertPage : BaseContentPage
    {
        public MyAlertViewModel ViewModel;

        public MyAlertPage()
        {
            InitializeComponent();

            // XAML bindings and the handlers below use this same view model instance.
            BindingContext = ViewModel = new MyAlertViewModel();

            Task.Run(async () =>
            {
                await ViewModel.GetMyAlertPaged();
            });
        }

        async void BackButton_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        void LoadOther_Tapped(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                await ViewModel.GetMyAlertPaged();
            });
        }

        async void AlertItem_Tapped(object sender, EventArgs e)
        {
            var object1 = (sender as View)?.BindingContext;
            if (object1 != null)
            {
                AppAlert a = object1 as AppAlert;
                if (a != null)
                {
                    // The ID is stored before AlertPage is constructed.
                    App.PinForAbsolute = a.ID.ToString();
                    await Navigation.PushModalAsync(new Alerting.Pages.AlertPage());
                }
            }
        }

        void OnScrolled(System.Object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            ScrollView SV = sender as ScrollView;
            // Fires at the bottom: with content 2000 high and viewport 800, any ScrollY of 1200 or
            // more loads the next page.
            if ((SV.ContentSize.Height - SV.Height) <= e.ScrollY)
            {
                Task.Run(async () =>
                {
                    await ViewModel.GetMyAlertPaged();
                });
            }
        }
    }
}
