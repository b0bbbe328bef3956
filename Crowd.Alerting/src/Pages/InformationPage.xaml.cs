/*
 * Shows one information item: the constructor fills a view model with the title, attachment link
 * and text, wrapped in an HTML template, and binds it before the XAML is built. Event handlers
 * close the modal page, send web-view links to the device, share the title and open the
 * attachment.
 */
using System;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class InformationPage : BaseContentPage
    {
        InformationViewModel ViewModel;

        public InformationPage(string title, string text, string attachmentUrl)
        {
            // The view model and its values are set before LoadPage runs InitializeComponent, so
            // the XAML is built with its binding context already in place.
            BindingContext = ViewModel = new InformationViewModel();
            ViewModel.TitleInformation = title;
            ViewModel.AttachmentUrl = attachmentUrl;

            var htmlSource = new HtmlWebViewSource();
            // The item's text fills placeholder {0} of the shared HTML template.
            htmlSource.Html = string.Format(Constants.BaseCommunicationContent, text);
            ViewModel.HtmlDescription = htmlSource;
            LoadPage();
        }

        void LoadPage()
        {
            InitializeComponent();
        }

        void BackButton_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private void webViewDescription_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Only URLs starting with file: load inside the web view; any other navigation is
            // cancelled and passed to the device to open instead.
            if (!e.Url.StartsWith("file:"))
            {
                e.Cancel = true;
                Device.OpenUri(new Uri(e.Url));
            }            
        }

        private void ImgShare_Clicked(object sender, EventArgs e)
        {
            var shareConfig = CrossShare.Current;
            var message = new ShareMessage();
            // The share text is the localized prefix, a space, the item title, a line break, then
            // a second localized string.
            message.Text = Language.GetStringByKey("SHARE_1SAFE_Communication") + " " + ViewModel.TitleInformation + Environment.NewLine +
                Language.GetStringByKey("SHARE_1SAFE_Text");
            message.Title = Language.GetStringByKey("SHARE_1SAFE_Title");
            message.Url = "www.safety-alerts.example";
            shareConfig.Share(message, null);
        }

        void AttachmentTapped(object sender, System.EventArgs e)
        {
            // The Uri constructor throws if AttachmentUrl is null or not an absolute URI.
            Device.OpenUri(new Uri(ViewModel.AttachmentUrl));
        }
    }
}
