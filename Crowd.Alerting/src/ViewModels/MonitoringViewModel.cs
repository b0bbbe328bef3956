/*
 * Holds the bindable state for the monitoring screens, along with helpers that wrap the monitoring
 * calls to the REST service. Each service helper opens a RestService in a using block, awaits a
 * single call and returns that response's DataObject. Helpers that take LAT and LON first turn the
 * coordinates into an address through GPSUtility, then send the address and the coordinates
 * together. ManageNotification sends monitoring pushes either to a MonitoringPage open on the
 * modal stack or to the map page. Setting Monitoring or LastAlertBattery also raises a change for
 * the text property computed from it.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

using Newtonsoft.Json;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Crowd.Alerting.Pages.Monitoring;
using System.Collections.Generic;

namespace Crowd.Alerting.ViewModels
{
	public class MonitoringViewModel : BaseViewModel
	{
		#region Properties
		private MonitoringAppView monitoring;
		public MonitoringAppView Monitoring
		{
			get { return monitoring; }
			// TitleMonitoring has no setter and is computed from Monitoring's config, so its
			// change is raised here for the title to refresh.
			set { SetPropertyChanged(ref monitoring, value);
				  SetPropertyChanged("TitleMonitoring"); }
		}

        /// <summary>
        /// Starts at 100 until a value is assigned, so LastAlertBatteryAlert formats 100 before any
        /// update arrives.
        /// </summary>
        private int lastAlertBattery = 100;
        public int LastAlertBattery
        {
            get { return lastAlertBattery; }
            set
			{
                SetPropertyChanged(ref lastAlertBattery, value);
                SetPropertyChanged("LastAlertBatteryAlert");
            }
        }

        public string LastAlertBatteryAlert
        {
            get
            {
                // LastAlertBattery is the only format argument, so the localized template can
                // refer only to index 0.
                return string.Format(Language.GetStringByKey("MONITORING_TRIPUPDATE_BATTERY"), LastAlertBattery);
            }
        }

        public string TitleMonitoring
        {
            get
            {
                // Only two flag combinations give a title. Code false with EnableConsole false
                // gives the plain function title, and Code true with EnableConsole false gives the
                // Plus title. EnableConsole true, or no Monitoring, returns an empty string.
                if(Monitoring != null)
                {
                    if(!Monitoring.MonitoringConfig.Code && !Monitoring.MonitoringConfig.EnableConsole)
                    {
                        return Language.GetStringByKey("Title_Seguimi_Function");
                    }
                    else if(Monitoring.MonitoringConfig.Code && !Monitoring.MonitoringConfig.EnableConsole)
                    {
                        return Language.GetStringByKey("Title_SeguimiPlus_Function");
                    }
                }
                return "";
            }
        }

        private ObservableCollection<string> letterToCheck = new ObservableCollection<string>();
        public ObservableCollection<string> LetterToCheck
        {
            get { return letterToCheck; }
            set { SetPropertyChanged(ref letterToCheck, value); }
        }

        private bool alertBattery;
        public bool AlertBattery
        {
            get { return alertBattery; }
            set { SetPropertyChanged(ref alertBattery, value); }
        }

        private ObservableCollection<MonitoringAppView> monitoringFollowed;
        public ObservableCollection<MonitoringAppView> MonitoringFollowed
        {
            get { return monitoringFollowed; }
            set { SetPropertyChanged(ref monitoringFollowed, value); }
        }
        #endregion

        #region Function
        public static void ManageNotification(PushObject push)
        {
            // Only MONITORING_ALL and MONITORING_ERROR pushes are handled. Any other type, or an
            // IDObject that does not parse as an int, is ignored without feedback.
            if (push.Type() == PushObject.PushType.MONITORING_ALL || push.Type() == PushObject.PushType.MONITORING_ERROR)
            {
                int idMonitoring;
                if (int.TryParse(push.IDObject, out idMonitoring))
                {
                    // When any MonitoringPage is on the modal stack, that page shows the follow
                    // request. Otherwise the map page shows it, and if App.customMapPage is null
                    // nothing is shown.
                    if (App.Shared.MainPage.Navigation.ModalStack.Any(x => x is MonitoringPage))
                    {
                        // LastOrDefault picks the most recently pushed MonitoringPage. It cannot
                        // be null here, because Any above already found one.
                        var pageMonitoring = (MonitoringPage)App.Shared.MainPage.Navigation.ModalStack.LastOrDefault(x => x is MonitoringPage);
                        // No request is shown for a monitoring the user already follows. A list
                        // that has not been loaded yet counts as following nothing.
                        if (pageMonitoring.ViewModel.MonitoringFollowed?.Any(x => x.ID == idMonitoring) != true)
                        {
                            pageMonitoring.Show1SAFERequestFollow(idMonitoring, push);
                        }
                    }
                    else
                    {
                        if (App.customMapPage != null)
                        {
                            App.customMapPage.Show1SAFERequestFollow(idMonitoring, push);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The address lookup is awaited before the service call, so the two run in sequence while
        /// the RestService is alive.
        /// </summary>
        public static async Task<MonitoringServiceResponse.ServiceRequest_GetEnabledMonitoring> GetEnabledMonitoring(string LAT, string LON)
        {
            using (var service = new RestService())
            {
                Request.ServiceRequest_AddressGeoloc address = await GPSUtility.GetServicePositionAddressFromPos(LAT, LON);
                var result = await service.GetEnabledMonitoring(address, LAT, LON);
                return result.DataObject;
            }
        }

        /// <summary>
        /// Confirm goes to the service unchanged; the method returns the monitoring list from the
        /// response.
        /// </summary>
        public static async Task<List<MonitoringApp>> SetFollowStatusByUser(int idMonitoring, bool Confirm)
        {
            using (var service = new RestService())
            {
                var result = await service.SetFollowMonitoring(idMonitoring, Confirm);
                return result.DataObject;
            }
        }

        public static async Task<MonitoringApp> GetMonitoringById(int idMonitoring)
        {
            using (var service = new RestService())
            {
                var result = await service.GetMonitoringById(idMonitoring);
                return result.DataObject;
            }
        }

        public static async Task<MonitoringApp> CreateMonitoring(string LAT, string LON, CreateMonitoring configuration)
        {
            using (var service = new RestService())
            {
                Request.ServiceRequest_AddressGeoloc address = await GPSUtility.GetServicePositionAddressFromPos(LAT, LON);
                var result = await service.CreateMonitoring(configuration, address, LAT, LON);
                return result.DataObject;

            }
        }

        /// <summary>
        /// Works like CreateMonitoring: address lookup first, then the update. The service takes
        /// the address as its last argument here.
        /// </summary>
        public async Task<MonitoringApp> UpdateMonitoring(UpdateMonitoring updateMonitoring, string LAT, string LON)
        {
            using (var service = new RestService())
            {
                Request.ServiceRequest_AddressGeoloc address = await GPSUtility.GetServicePositionAddressFromPos(LAT, LON);
                var result = await service.UpdateMonitoring(updateMonitoring, LAT, LON, address);
                return result.DataObject;
            }
        }

        public static async Task<List<MonitoringApp>> GetFollowedMonitoring()
        {
            using (var service = new RestService())
            {
                var result = await service.GetFollowedMonitoring();
                return result.DataObject;
            }
        }

        public static async Task<bool> CloseFollowMonitoring(int idMonitoring)
        {
            using (var service = new RestService())
            {
                var result = await service.CloseFollowMonitoring(idMonitoring);
                return result.DataObject;
            }
        }

        /// <summary>
        /// Returns whatever position the service holds for the follower of that monitoring; no
        /// local state is read or changed.
        /// </summary>
        public static async Task<MonitoringPositionApp> GetLastFollowerPosition(int idMonitoring)
        {
            using (var service = new RestService())
            {
                var result = await service.GetLastFollowerPosition(idMonitoring);
                return result.DataObject;
            }
        }

        public static async Task<MonitoringServiceResponse.ServiceRequest_GetActiveMonitoring> GetActiveMonitoring()
        {
            using (var service = new RestService())
            {
                var result = await service.GetActiveMonitoring();
                return result.DataObject;
            }
        }

        /// <summary>
        /// Returns the service's config list for the certified user group without filtering it.
        /// </summary>
        public static async Task<List<MonitoringConfigCertUser>> GetConfigForCertifiedUserGroup()
        {
            using (var service = new RestService())
            {
                var result = await service.GetConfigForCertifiedUserGroup();
                return result.DataObject;
            }
        }

        #endregion
    }
}
