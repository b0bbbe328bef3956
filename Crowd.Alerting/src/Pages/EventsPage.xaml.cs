/*
 * Code-behind for a page that lists events, switches to a detail view when one is tapped, and lets
 * the user step a count down or up. The constructor creates the view model and sets it as the
 * binding context. Events load in the background, the hub subscription starts once an event is
 * selected, and going back unsubscribes and disposes the view model. Every count change ends by
 * recalculating the bar and raising rebinds.
 */
using System;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage
    {
        public EventsViewModel ViewModel;

        public EventsPage()
        {
            InitializeComponent();
            BindingContext = ViewModel = new EventsViewModel();
            // Loading runs on a background task so the constructor returns without waiting for it.
            Task.Run(async () =>
            {
                await ViewModel.GetAllEvents();
            });
        }

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                await ViewModel.UnsubscribeToEventsHub();
                ViewModel.Dispose();
            });
            // The page is popped right away, without waiting for the unsubscribe and dispose to
            // finish.
            Navigation.PopAsync();
        }

        async void Event_Tapped(object sender, EventArgs e)
        {
            // Taps on views whose binding context is not an Event are ignored.
            var evento = (sender as View)?.BindingContext as Models.Event;
            if (evento == null)
                return;
            cvSelectEvent.IsVisible = false;
            cvEventDetail.IsVisible = true;
            ViewModel.EventSelected = evento;
            ViewModel.ReBindModel("ViewLblDetail");

            _ = Task.Run(async () =>
            {
                // A zero delta runs the count update without stepping the count, so the bar can be
                // drawn for the newly selected event.
                await ViewModel.UpdateCount(0);
                ReCalcValueGradientBar();
            });
            await ViewModel.SubscribeToEventsHub();
        }

        private void ReCalcValueGradientBar()
        {
            ViewModel.ValueGradientBar = ViewModel.EventSelected.CurrentCount;
            // For example, with CurrentCount 10 and Limit2 10 the limit label is shown; at 9 it is
            // cleared.
            if (ViewModel.EventSelected.CurrentCount >= ViewModel.EventSelected.Limit2)
                ViewModel.LabelLimit2 = Language.GetStringByKey("EVENTS_LIMIT2");
            else
                ViewModel.LabelLimit2 = string.Empty;
            ViewModel.ReBindModel("ColorBar");
            ViewModel.ReBindModel("ReachedLimit1");
            ViewModel.ReBindModel("ViewLabel2");
        }

        private void LinkTapped(object sender, EventArgs e)
        {
            // UriBuilder assumes http when the stored Url has no scheme.
            Device.OpenUri(new UriBuilder(ViewModel.EventSelected.Url).Uri);
        }


        private void MinusTapped(object sender, EventArgs e)
        {
            _ = Task.Run(async () =>
            {
                // Same pattern as the plus handler, with a delta of -1, run off the UI thread.
                await ViewModel.UpdateCount(-1);
                ReCalcValueGradientBar();
            });
        }

        private void PlusTapped(object sender, EventArgs e)
        {

            _ = Task.Run(async () =>
            {
                await ViewModel.UpdateCount(1);
                ReCalcValueGradientBar();
            });
        }
    }
}
