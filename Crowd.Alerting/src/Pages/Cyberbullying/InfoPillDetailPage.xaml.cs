/*
 * Shows one information pill in a modal page by binding a new view model that holds the pill and
 * its module, with tap handlers that open onboarding, close the modal or open the pill's
 * attachment.
 */
using System;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Cyberbullying
{
    public partial class InfoPillDetailPage : BaseContentPage
    {
        private InfoPillDetailViewModel ViewModel;

        public InfoPillDetailPage(AppModule appModule, AppInformationPill infoPill){
            this.InitializeComponent();

            this.BindingContext = ViewModel = new InfoPillDetailViewModel();
            this.ViewModel.PillInfo = infoPill;
            ViewModel.Module = appModule;
            // Runs only after PillInfo and Module are both assigned.
            this.ViewModel.ReBindModel("");
        }

        private void TopBar_OnRightItemClicked(object sender, EventArgs e)
        {
            App.DoOnboaringPage(Language.GetStringByKey("CYBERBULLYING_TITLE"), AppModule.AppModuleKey.CYBERBULLYING.ToString());
        }

        private void BackButton_Tapped(object sender, System.EventArgs e){
            // Pops the modal stack, so this page must have been pushed modally.
            this.Navigation.PopModalAsync();
        }

        private void AttachmentTapped(object sender, EventArgs e)
        {
            // The Uri constructor throws if CommunicationAttachment is null or not an absolute
            // URI.
            Device.OpenUri(new Uri(ViewModel.PillInfo.CommunicationAttachment));
        }
    }
}
