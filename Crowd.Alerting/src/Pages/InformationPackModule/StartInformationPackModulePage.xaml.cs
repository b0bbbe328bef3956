/*
 * Shows a Xamarin.Forms page for one app module, whose view model serves as the binding context
 * and is built in the constructor. Its tap handlers push either the info pills page or the video
 * list page, each given that same module, or pop back.
 */
using System;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crowd.Alerting.Pages.Cyberbullying;
using Crowd.Alerting.Models;

namespace Crowd.Alerting.Pages.InformationPackModule
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartInformationPackModulePage : BaseContentPage
    {
        /// <summary>
        /// Shared by the XAML bindings and the tap handlers, which read Module from it.
        /// </summary>
        StartInformationPackModuleViewModel ViewModel;
        public StartInformationPackModulePage(AppModule module)
        {
            InitializeComponent();

            // Indicazione del BindingContext di riferimento per la pagina
            BindingContext = ViewModel = new StartInformationPackModuleViewModel();
            // Module is set before ReBindModel runs.
            ViewModel.Module = module;
            ViewModel.ReBindModel("");
        }

        #region button click

        private async void InfoPills_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new InfoPillsPage(ViewModel.Module));
        }

        private async void Webinar_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CyberVideoListPage(ViewModel.Module));
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            // PopAsync isn't awaited, so the handler returns before the pop finishes.
            Navigation.PopAsync();
        }

        #endregion
    }
}
