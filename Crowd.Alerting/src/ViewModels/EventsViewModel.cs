using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// Live crowd counter of the events: the list to choose from, then the chosen event's count
    /// against its two limits.
    /// </summary>
    public class EventsViewModel : BaseViewModel
    {
        /// <summary>
        /// Seconds between two reads of the chosen event's count while the page follows it.
        /// </summary>
        const int HubRefreshSeconds = 5;

        bool hubSubscribed;

        ObservableCollection<Event> eventList;
        public ObservableCollection<Event> EventList
        {
            get { return eventList; }
            set { SetPropertyChanged(ref eventList, value); }
        }

        Event eventSelected;
        public Event EventSelected
        {
            get { return eventSelected; }
            set { SetPropertyChanged(ref eventSelected, value); }
        }

        double valueGradientBar;
        public double ValueGradientBar
        {
            get { return valueGradientBar; }
            set { SetPropertyChanged(ref valueGradientBar, value); }
        }

        string labelLimit2;
        public string LabelLimit2
        {
            get { return labelLimit2; }
            set { SetPropertyChanged(ref labelLimit2, value); }
        }

        public bool ViewLblDetail => !string.IsNullOrEmpty(EventSelected?.Url);

        public bool ReachedLimit1 => EventSelected != null && EventSelected.CurrentCount >= EventSelected.Limit1;

        public bool ViewLabel2 => !string.IsNullOrEmpty(LabelLimit2);

        /// <summary>
        /// Green below the first limit, orange up to the second, red from the second on.
        /// </summary>
        public Color ColorBar
        {
            get
            {
                if (EventSelected == null || EventSelected.CurrentCount < EventSelected.Limit1)
                    return Constants.LightGreen;
                if (EventSelected.CurrentCount < EventSelected.Limit2)
                    return Color.Orange;
                return Constants.LightRed;
            }
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// Fills the list from the server, also refreshing App.EventsAvailable.
        /// </summary>
        public async Task GetAllEvents()
        {
            using var api = new ApiService();
            var response = await api.GetAllEvents();
            if (response != null && response.IsValid && response.Data != null)
            {
                App.EventsAvailable = new ObservableCollection<Event>(response.Data);
                EventList = new ObservableCollection<Event>(response.Data);
            }
        }

        /// <summary>
        /// Adds delta (0 only reads) to the chosen event's count and takes the count the server
        /// answers.
        /// </summary>
        public async Task UpdateCount(int delta)
        {
            if (EventSelected == null)
                return;
            using var api = new ApiService();
            var request = new ServiceRequest_EventUpdateCount()
            {
                IdEvent = EventSelected.ID,
                ValueToAdd = delta
            };
            var response = await api.UpdateCount(request);
            if (response != null && response.IsValid && response.Data != null)
            {
                EventSelected.CurrentCount = response.Data.CurrentCount;
                EventSelected.LastUpdateCount = response.Data.LastUpdateCount;
            }
        }

        /// <summary>
        /// Follows the chosen event's count: reads it again every few seconds until
        /// UnsubscribeToEventsHub, so counts added by other users show up.
        /// </summary>
        public Task SubscribeToEventsHub()
        {
            if (hubSubscribed)
                return Task.CompletedTask;
            hubSubscribed = true;
            Device.StartTimer(TimeSpan.FromSeconds(HubRefreshSeconds), () =>
            {
                if (!hubSubscribed)
                    return false;
                _ = RefreshFromHub();
                return true;
            });
            return Task.CompletedTask;
        }

        public Task UnsubscribeToEventsHub()
        {
            hubSubscribed = false;
            return Task.CompletedTask;
        }

        async Task RefreshFromHub()
        {
            await UpdateCount(0);
            if (EventSelected == null)
                return;
            ValueGradientBar = EventSelected.CurrentCount;
            LabelLimit2 = EventSelected.CurrentCount >= EventSelected.Limit2 ? Language.GetStringByKey("EVENTS_LIMIT2") : string.Empty;
            ReBindModel("ColorBar");
            ReBindModel("ReachedLimit1");
            ReBindModel("ViewLabel2");
        }
    }
}
