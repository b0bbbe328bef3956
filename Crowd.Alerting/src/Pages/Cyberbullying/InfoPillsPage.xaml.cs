/*
 * Lists a module's information pills. The view model is built from the given module, pills are
 * fetched behind a loader each time the page appears, and a tapped pill opens as a modal detail
 * page.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Services;
using System;
using Crowd.Alerting.Controls;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Cyberbullying
{
    public partial class InfoPillsPage : BaseContentPage
    {

        InfoPillsViewModel ViewModel;

        public InfoPillsPage(AppModule module)
        {
            InitializeComponent();

            BindingContext = ViewModel = new InfoPillsViewModel();
            ViewModel.Module = module;
            ViewModel.ReBindModel("");
        }
		protected async override void OnAppearing()
		{
			base.OnAppearing();

      LoaderView.IsVisible = true;
      // Fetches again on every appearance, so the list is reloaded rather than kept from before.
      await ViewModel.GetInfoPills();
      LoaderView.IsVisible = false;
		}

		void BackButton_Tapped(object sender, System.EventArgs e)
        {
			Navigation.PopAsync();
		}

        async void InfoItem_Tapped(object sender, EventArgs e)
        {
            if(sender is View clickedView)
            {
                // Taps on views without a bound pill are ignored.
                var info = clickedView.BindingContext as AppInformationPill;
                if(info != null){
                    await Navigation.PushModalAsync(new InfoPillDetailPage(ViewModel.Module, info));
                }
            }
        }
    }
}
