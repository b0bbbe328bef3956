/*
 * Keeps two notification lists, communications and alerts, each paged separately with its own skip
 * offset and load-more flag. GetNotificationPaged picks one of the two loaders from the typology
 * string. Each loader builds a new ObservableCollection from the old items plus the new page, so
 * the setter raises a change. The two mark-as-viewed methods change local items only after
 * ApiService confirms, and the unread count is fetched through a static call that needs no
 * instance.
 */
using Crowd.Alerting.Helpers;
using static Crowd.Alerting.Helpers.Logger;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
	public class NotificationViewModel : BaseViewModel
	{
        private ObservableCollection<AppNotification> notificationCommunicationList;
        public ObservableCollection<AppNotification> NotificationCommunicationList
        {
            get { return notificationCommunicationList; }
            set { SetPropertyChanged(ref notificationCommunicationList, value); }
        }

        private ObservableCollection<AppNotification> notificationAlertList;
        public ObservableCollection<AppNotification> NotificationAlertList
        {
            get { return notificationAlertList; }
            set { SetPropertyChanged(ref notificationAlertList, value); }
        }

        private List<TabOption> tabOptions;
        public List<TabOption> TabOptions
        {
            get { return tabOptions; }
            set
            {
                SetPropertyChanged(ref tabOptions, value);
            }
        }

        public string KeyTabSelected
        {
            get
            {
                // Key of the first selected tab. It is null when TabOptions is null or no tab is
                // selected.
                return TabOptions?.FirstOrDefault(x => x.IsSelected)?.Key;
            }
        }

        private bool viewLoadMoreCommunication = true;
        public bool ViewLoadMoreCommunication
        {
            get { return viewLoadMoreCommunication; }
            set { SetPropertyChanged(ref viewLoadMoreCommunication, value); }
        }

        private bool viewLoadMoreAlert = true;
        public bool ViewLoadMoreAlert
        {
            get { return viewLoadMoreAlert; }
            set { SetPropertyChanged(ref viewLoadMoreAlert, value); }
        }

        /// <summary>
        /// Skip offsets for the two lists. Both start at 0 and are set to the list's count after
        /// each non-empty load.
        /// </summary>
        int NJumpElementCommunication;
        int NJumpElementAlert;


        public async Task GetNotificationPaged(string typology)
        {
            // Compared with the enum names, so only "COMMUNICATION" and "ALERT" load anything; any
            // other string does nothing.
            if (typology == NotificationsType.COMMUNICATION.ToString())
            {
                await GetCommunicationNotificationPaged();
            }
            else if(typology == NotificationsType.ALERT.ToString())
            {
                await GetAlertNotificationPaged();
            }
        }

        public async Task GetCommunicationNotificationPaged()
        {
            using (var service = new RestService())
            {
                var response = await service.GetNotificationPaged(NJumpElementCommunication, NotificationsType.COMMUNICATION.ToString());

                if (response != null)
                {
                    // The first page fills a new collection; later pages are appended by
                    // rebuilding the whole collection. For example, 20 existing items plus a page
                    // of 20 gives a new collection of 40.
                    if (NotificationCommunicationList == null)
                        NotificationCommunicationList = new ObservableCollection<AppNotification>(response.DataObject.NotificationList);
                    else
                        NotificationCommunicationList = new ObservableCollection<AppNotification>(NotificationCommunicationList.ToList().Concat(response.DataObject.NotificationList.ToList()).ToList());


                    // Load-more is hidden once the count reaches Total. With Total 35, pages of 20
                    // then 15 give 35, so the flag becomes false. Without a Total the flag is left
                    // as it was.
                    if (response.DataObject.Total.HasValue)
                        ViewLoadMoreCommunication = NotificationCommunicationList.Count == response.DataObject.Total.Value ? false : true;
                }
            }

            // Offset for the next communication page; it is left unchanged while the list is null
            // or empty.
            if (NotificationCommunicationList != null && NotificationCommunicationList.Count > 0)
                NJumpElementCommunication = NotificationCommunicationList.Count;
        }

        public async Task GetAlertNotificationPaged()
        {
            using (var service = new RestService())
            {
                // Same flow as the communication loader, but it uses the alert offset, list and
                // flag, so the two lists never affect each other.
                var response = await service.GetNotificationPaged(NJumpElementAlert, NotificationsType.ALERT.ToString());

                if (response != null)
                {
                    if (NotificationAlertList == null)
                        NotificationAlertList = new ObservableCollection<AppNotification>(response.DataObject.NotificationList);
                    else
                        NotificationAlertList = new ObservableCollection<AppNotification>(NotificationAlertList.ToList().Concat(response.DataObject.NotificationList.ToList()).ToList());


                    if (response.DataObject.Total.HasValue)
                        ViewLoadMoreAlert = NotificationAlertList.Count == response.DataObject.Total.Value ? false : true;
                }
            }

            if (NotificationAlertList != null && NotificationAlertList.Count > 0)
                NJumpElementAlert = NotificationAlertList.Count;
        }

        /// <summary>
        /// A null response returns 0, the same value as having no unread notifications.
        /// </summary>
        public static async Task<int> GetNotificationNumberNotView()
        {
            using (var service = new RestService())
            {
                var response = await service.GetNotificationNumberNotView();
                if (response != null)
                {
                    return response.DataObject;
                }
            }
            return 0;
        }

        public async Task SetOtherNotificationViewed()
        {
            using (var service = new ApiService())
            {
                var response = await service.SetOtherNotificationViewed();

                // Local flags change only when the service returns true. The list is enumerated
                // directly, so it must be loaded before this is called.
                if (response != null && response.Data)
                {
                    foreach (AppNotification notification in NotificationCommunicationList)
                    {
                        notification.IsView = true;
                    }
                }
            }
        }

        public async Task SetAlertNotificationViewed()
        {
            using (var service = new ApiService())
            {
                var response = await service.SetAlertNotificationViewed();

                // Same rule for the alert list: items are marked only on a confirmed true
                // response, and NotificationAlertList must already be loaded.
                if (response != null && response.Data)
                {
                    foreach (AppNotification notification in NotificationAlertList)
                    {
                        notification.IsView = true;
                    }
                }
            }
        }
    }
}
