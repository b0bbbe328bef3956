/*
 * Shows a module's videos split into a to-view tab and a viewed tab. The constructor creates the
 * view model, binds it, gives it the module and calls ReBindModel. Each time the page appears, it
 * shows the loader, awaits the video fetch, rebuilds both tabs, picks the starting tab and hides
 * the loader. Tapping an item opens a detail page for its webinar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Cyberbullying
{
    public partial class CyberVideoListPage : BaseContentPage
    {
        CyberVideoListViewModel ViewModel;

        public CyberVideoListPage(AppModule module)
        {
            InitializeComponent();
            
            // The same instance serves the XAML bindings and the code below, so changes made here
            // reach the view.
            BindingContext = ViewModel = new CyberVideoListViewModel();
            ViewModel.Module = module;
            ViewModel.ReBindModel("");
        }

        protected override async  void OnAppearing()
        {
            base.OnAppearing();

            LoaderView.IsVisible = true;
            
            //get videos
            await ViewModel.GetVideoCyber();

            // The tabs are rebuilt on every appearance, so the selection starts fresh after
            // returning from a detail page.
            ViewModel.TabOptions = new List<TabOption>
            {
                new TabOption()
                {
                    Name = Language.GetStringByKey("WEBINAR_TOVIEW"),
                    Key = "TOVIED",
                    IsSelected = true
                },
                new TabOption()
                {
                    Name = Language.GetStringByKey("WEBINAR_VIEWED"),
                    Key = "VIEWED"
                }
            };

            // For example, when no videos are left to view, the viewed tab is selected instead of
            // an empty first tab.
            if (!ViewModel.VideoListToView.Any())
            {
                ViewModel.TabOptions[0].IsSelected = false;
                ViewModel.TabOptions[1].IsSelected = true;
                tabControl.ItemSelected = ViewModel.TabOptions[1];
            }
            else
            {
                tabControl.ItemSelected = ViewModel.TabOptions[0];
            }

            LoaderView.IsVisible = false;
        }
        
        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        
        async void VideoItem_Tapped(object sender, EventArgs e)
        {
            var view = sender as View;
            // Taps on views whose binding context is not an AppWebinar do nothing.
            var itemSelected = view?.BindingContext as AppWebinar;
            if (itemSelected != null)
            {
                if (itemSelected != null)
                {
                    await Navigation.PushAsync(new CyberVideoDetailPage(itemSelected));
                }
            }
        }
    }
}
