/*
 * Shows one service request, loaded by its id, and lets the user call its phone number, open
 * walking directions to its position, or change its status. The constructor sizes the toolbar,
 * binds a new view model and starts loading the request on a background task without waiting for
 * it. A status change goes through a popup that receives the shared valueAdditional list. When the
 * popup is confirmed, ChangeStatus sends that list to the view model with the chosen action key.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Monitoring;
using Crowd.Alerting.ViewModels;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewRequestServicePage : BaseContentPage
    {
        /// <summary>
        /// Also set as the BindingContext; every handler reads the loaded RequestService through
        /// it.
        /// </summary>
        public ViewRequestServiceViewModel ViewModel;
        /// <summary>
        /// Passed to the popup and later sent with the status change, so both steps work on the
        /// same list instance.
        /// </summary>
        List<Models.KeyValue<string, string>> valueAdditional;

        //constructor
        public ViewRequestServicePage(System.Guid IdObjectPush)
        {
            valueAdditional = new List<Models.KeyValue<string, string>>();

            InitializeComponent();

            // The toolbar's top margin is 35, 25 or 5 depending on App.AppModel, while its height
            // is App.ToolbarHeight + 5 in every branch.
            if (App.AppModel == "X")
            {
                toolbar.Margin = new Thickness(0, 35, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }
            else if (App.AppModel == "I")
            {
                toolbar.Margin = new Thickness(0, 25, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }
            else
            {
                toolbar.Margin = new Thickness(0, 5, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight + 5;
                toolbar.HeightRequest = App.ToolbarHeight + 5;
            }

            // The view model must exist before the loading task below starts, because that task
            // calls ViewModel.
            BindingContext = this.ViewModel = new ViewRequestServiceViewModel();

            // The constructor returns without waiting, so the page appears before the request data
            // arrives.
            _ = Task.Run(async () =>
              {
                  await ViewModel.GetRequestService(IdObjectPush);
              });
        }

        //quando si clicca il pulsante back chiude la pagina
        private void BackButton_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// metodo lanciato quando viene cliccato l'X per chiamare
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallPhoneClicked(object sender, System.EventArgs e)
        {
            // A null or empty phone does nothing; otherwise a phone of 12345 opens "tel:12345".
            if(!string.IsNullOrEmpty(ViewModel.RequestService.Phone))
            {
                Device.OpenUri(new System.Uri(string.Format("tel:{0}", ViewModel.RequestService.Phone)));
            }
        }

        /// <summary>
        /// metodo lanciato quando viene cliccato il pulsante di goToPosition
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoToPositionClicked(object sender, System.EventArgs e)
        {
            // A coordinate of exactly 0 counts as no position, so if either is zero no navigation
            // starts.
            if(ViewModel.RequestService.Latitude != 0M && ViewModel.RequestService.Longitude != 0M)
            {
                CrossExternalMaps.Current.NavigateTo("RequestService", System.Convert.ToDouble(ViewModel.RequestService.Latitude), System.Convert.ToDouble(ViewModel.RequestService.Longitude), NavigationType.Walking);
            }
        }

        /// <summary>
        /// metodo lanciato quando viene cliccato il pulsante di cambio stato
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeStatusClicked(object sender, System.EventArgs e)
        {
            // The tapped view's BindingContext carries the action; senders bound to any other type
            // are ignored.
            var boundedObject = (sender as View)?.BindingContext;
            if(boundedObject is MRequestServiceActionAvailable action)
            {
                // Cleared so that values from an earlier popup are not sent with this action.
                valueAdditional.Clear();

                MessageBoxContentView.IsVisible = true;
                MessageBoxContentView.Content = PopupView.ShowAdditionalRequestService(action,
                    async () =>
                    {                        
                        // The popup is hidden and removed before the status change starts.
                        MessageBoxContentView.IsVisible = false;
                        MessageBoxContentView.Content = null;
                        await ChangeStatus(action.ActionKey);
                    },
                    () =>
                    {
                        MessageBoxContentView.IsVisible = false;
                        MessageBoxContentView.Content = null;
                    }, valueAdditional);
                   
            }
        }

        /// <summary>
        /// procedura per cambiare lo stato
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        async Task ChangeStatus(string action)
        {
            // The loader stays visible for as long as the view-model call is running.
            LoaderView.IsVisible = true;
            await ViewModel.ChangeStatus(ViewModel.RequestService.ID, action, valueAdditional);
            LoaderView.IsVisible = false;
        }
    }
}
