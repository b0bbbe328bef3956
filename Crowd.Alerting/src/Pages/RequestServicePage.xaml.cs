/*
 * Shows a modal page where the user sends a service request for a group, with an optional note.
 * The constructor sizes the toolbar, builds the view model and hands it the group service. Sending
 * goes through the view model, and only a successful result runs the caller's callback and closes
 * the modal.
 */
using System;
using Xamarin.Forms;


using Crowd.Alerting.Models;
using Crowd.Alerting.ViewModels;

namespace Crowd.Alerting.Pages
{
    public partial class RequestServicePage : BaseContentPage
    {
        /// <summary>
        /// This same instance is also the page's binding context.
        /// </summary>
        public RequestServiceViewModel ViewModel;

        EventHandler DoAfterSend;

		public RequestServicePage(AppGroupService groupService, EventHandler doAfterSend)
        {
            InitializeComponent();

            DoAfterSend = doAfterSend;

            // The top margin depends on App.AppModel: "X" gives 35, "I" gives 25 and any other
            // value gives 5, while the height is ToolbarHeight + 5 in every branch.
            if (App.AppModel == "X")
            {
                toolbar.Margin = new Thickness(0, 35, 0, 0);
                toolbar.MinimumHeightRequest = App.ToolbarHeight+5;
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

            BindingContext = ViewModel = new RequestServiceViewModel();

            ViewModel.GroupService = groupService;
		}

        void BackButton_Tapped(System.Object sender, System.EventArgs e)
        {
            // Close Modal
            Navigation.PopModalAsync();
        }

        async void SendRequestClicked(System.Object sender, System.EventArgs e)
        {
            LoaderView.IsVisible = true;

            // A note that is blank or only whitespace is sent as null; any other note keeps its
            // surrounding spaces, so "  hi " is sent unchanged.
            string noteService = string.IsNullOrEmpty(edtNote.Text?.Trim()) ? null : edtNote.Text;

            var result = await ViewModel.SendRequestService(noteService);

            if (result)
            {
                LoaderView.IsVisible = false;

                // The callback runs before the modal closes.
                DoAfterSend?.Invoke(this, EventArgs.Empty);

                await Navigation.PopModalAsync();
            }
            else
            {
                // On failure the page stays open so the user can retry.
                LoaderView.IsVisible = false;
            }
        }
    }
}
