using System;
using System.Linq;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Detail of one alert (its id comes in App.PinForAbsolute): category, place, time,
    /// confirmations, comments and photo, with confirm, deny, forward, reject and comment.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPage : BaseContentPage
    {
        MapViewModel ViewModel;
        readonly string idAlert;

        public AlertPage()
        {
            InitializeComponent();
            BindingContext = ViewModel = new MapViewModel();
            idAlert = App.PinForAbsolute;
            App.CurrentPage = Constants.PageType.ALERTDETAILS;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadDetail();
        }

        async Task LoadDetail()
        {
            LoaderView.IsVisible = true;
            var detail = await ViewModel.SAFE_GetAlertByID(idAlert, Settings.LanguageDesc, Settings.UserLoggedIn?.ID ?? "",
                Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString());
            LoaderView.IsVisible = false;
            if (detail == null)
                return;

            App.lastAlertDetail = detail;
            ViewModel.AlertDetail = detail;
            ViewModel.ListConfirmation = detail.listConfirmation ?? new System.Collections.Generic.List<Models.SAFE_AlertConfirmation>();
            ViewModel.ListReject = detail.listRejection ?? new System.Collections.Generic.List<Models.SAFE_AlertConfirmation>();
            ViewModel.listReport = detail.listComment ?? new System.Collections.Generic.List<Models.SAFE_AlertReport>();

            // The photo is stored on the server; a relative path is served under RestUrl.
            if (!string.IsNullOrEmpty(detail.AbsAlertPhoto))
                ViewModel.ImgDetail = ImageSource.FromUri(new Uri(detail.AbsAlertPhoto));
            else if (!string.IsNullOrEmpty(detail.AlertPhoto))
                ViewModel.ImgDetail = ImageSource.FromUri(new Uri(string.Format(Constants.RestUrl, detail.AlertPhoto)));
            else
                ViewModel.ImgDetail = null;

            lblNotEnabled.IsVisible = !detail.ConfirmRejectEnable && !string.IsNullOrEmpty(detail.TranslateKeyErrorMessage);
            lblNotEnabled.Text = lblNotEnabled.IsVisible ? Language.GetStringByKey(detail.TranslateKeyErrorMessage) : "";
        }

        async Task AfterAction(bool result)
        {
            if (result)
            {
                await LoadDetail();
            }
            else
            {
                MessageBoxContentView.IsVisible = true;
                MessageBoxContentView.Content = PopupView.ShowCustomAlert(Language.GetStringByKey("MEX_AlertTitleError"),
                                                          Language.GetStringByKey("MEX_GenericError"),
                                                          Language.GetStringByKey("MEX_AlertConfirmOK"),
                                                          (senderr, ee) =>
                                                          {
                                                              MessageBoxContentView.IsVisible = false;
                                                          },
                                                          Constants.LightRed,
                                                          Constants.White,
                                                          "");
            }
        }

        async Task ConfirmReject(bool isConfirmed)
        {
            LoaderView.IsVisible = true;
            var result = await ViewModel.ConfirmRejectAlert(idAlert, ViewModel.AlertDetail.ZoneResponsible, isConfirmed,
                Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString());
            LoaderView.IsVisible = false;
            await AfterAction(result);
        }

        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            await ConfirmReject(true);
        }

        private async void BtnDeny_Clicked(object sender, EventArgs e)
        {
            await ConfirmReject(false);
        }

        private async void BtnForward_Clicked(object sender, EventArgs e)
        {
            LoaderView.IsVisible = true;
            var result = await ViewModel.Forward(idAlert);
            LoaderView.IsVisible = false;
            await AfterAction(result);
        }

        private async void BtnReject_Clicked(object sender, EventArgs e)
        {
            LoaderView.IsVisible = true;
            var result = await ViewModel.Reject(idAlert);
            LoaderView.IsVisible = false;
            await AfterAction(result);
        }

        private async void BtnComment_Clicked(object sender, EventArgs e)
        {
            var text = (entryComment.Text ?? "").Trim();
            if (text == "")
                return;
            LoaderView.IsVisible = true;
            var result = await ViewModel.CommentAlert(idAlert, text);
            LoaderView.IsVisible = false;
            if (result)
                entryComment.Text = string.Empty;
            await AfterAction(result);
        }

        void Close()
        {
            // A later pin tap on the map may open the detail again.
            App.AlreadyTappedMapPinPage = false;
            App.CurrentPage = Constants.PageType.MAP;
            Navigation.PopModalAsync();
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Close();
        }

        protected override bool OnBackButtonPressed()
        {
            Close();
            return true;
        }
    }
}
