using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using Plugin.Badge.Abstractions;
using Plugin.Geolocator;
using PanCardView;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// PUSH LISTENER
    /// </summary>
    public class CrossPushNotificationListener
    {
        private PushObject last;

        public void OnMessageReceive(PushObject obj, string device)
        {
            // The incoming object is cloned before dispatch, so the handlers and Settings.LastPush
            // hold a copy that later changes to obj do not reach.
            last = (PushObject)obj.Clone();
            Logger.Error("LAST PUSH RECEIVED");
            // Unknown, null or empty AlertType values resolve to GENERIC in Type() and land in
            // DoGeneric.
            switch (last.Type())
            {
                // POSITION is the only type that does not store the push in Settings.LastPush.
                case PushObject.PushType.POSITION:
                    SendPosition();
                    break;
                // NEWS and COMMUNICATION share one handler, so both are fetched by id as
                // notifications.
                case PushObject.PushType.NEWS:
                    DoCommunication(last);
                    break;
                case PushObject.PushType.ALERT:
                    DoAlert(last);
                    break;
                case PushObject.PushType.LOGOUT:
                    DoLOGOUT(last);
                    break;
                case PushObject.PushType.VEHICLE:
                    DoVehicle(last);
                    break;
                case PushObject.PushType.MONITORING_ALL:
                case PushObject.PushType.MONITORING_ERROR:
                    DoMonitoring(last);
                    break;
                case PushObject.PushType.MONITORING_ALERT:
                    DoMonitoringAlert(last);
                    break;
                case PushObject.PushType.SAFENETLINK:
                    DoSafeNetLink(last);
                    break;
                case PushObject.PushType.REQUESTSERVICE:
                    DoRequestService(last);
                    break;
                case PushObject.PushType.WEBINAR:
                    DoWebinarDetal(last);
                    break;
                case PushObject.PushType.COMMUNICATION:
                    DoCommunication(last);
                    break;
                case PushObject.PushType.GAME:
                    DoGameNotification(last);
                    break;
                default:
                    DoGeneric(last);
                    break;
            }
        }

        /// <summary>
        /// Stores the push and shows nothing, whether or not the app is in the foreground.
        /// </summary>
        private void DoVehicle(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
        }

        private void DoMonitoring(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            // In the background the push stays in Settings.LastPush and no UI work is queued.
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Crowd.Alerting.ViewModels.MonitoringViewModel.ManageNotification(Settings.LastPush);
                });
            }
        }

        private void DoMonitoringAlert(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
        }

        private void DoSafeNetLink(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.DoSafeNetLinks(pushObject);
                });
            }
        }

        /// <summary>
        /// In the foreground, sets App.PinForAbsolute to the push id and then opens AlertPage
        /// modally over the map page.
        /// </summary>
        private void DoAlert(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The foreground flag is checked again inside the queued action, because the
                    // app may go to the background before the main thread runs it.
                    if (App.IsFourground && App.customMapPage != null)
                    {
                        App.PinForAbsolute = pushObject.IDObject;

                        await App.customMapPage.Navigation.PushModalAsync(new Pages.AlertPage());
                    }
                });
            }
        }

        /// <summary>
        /// Runs only when no push is pending in Settings.LastPush; while one is pending, a new
        /// communication is dropped without being stored.
        /// </summary>
        private void DoCommunication(PushObject pushObject)
        {
            if (Settings.LastPush == null)
            {
                Settings.LastPush = pushObject;
                if (App.IsFourground)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (App.IsFourground && App.customMapPage != null)
                        {
                            // A non-Guid id skips the fetch, and LastPush then stays set, which
                            // blocks later communications.
                            if (Guid.TryParse(pushObject.IDObject, out Guid GuidNotif))
                            {
                                await Helpers.NotificationHelper.GetNotificationByIdPush(pushObject.IDObject);
                                // Clearing LastPush after the fetch lets the next communication
                                // push through the guard above.
                                Settings.LastPush = null;
                            }
                        }
                    });
                }
            }
        }

        private void DoWebinarDetal(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (App.IsFourground && App.customMapPage != null)
                    {
                        if (Guid.TryParse(pushObject.IDObject, out Guid GuidNotif))
                        {
                            await Helpers.NotificationHelper.GetWebinarByUID(pushObject.IDObject);
                            // LastPush is cleared only after a successful Guid parse and fetch;
                            // otherwise the webinar push stays pending.
                            Settings.LastPush = null;
                        }
                    }
                });
            }
        }

        private void DoRequestService(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (App.IsFourground && App.customMapPage != null)
                    {
                        if (Guid.TryParse(pushObject.IDObject, out Guid GuidNotif))
                        {
                            // The parsed Guid is passed to the page; LastPush is not cleared here.
                            await App.customMapPage.Navigation.PushModalAsync(new Pages.ViewRequestServicePage(GuidNotif));
                        }
                    }
                });
            }
        }

        private void DoGameNotification(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.IsFourground && App.customMapPage != null)
                    {
                        App.customMapPage.ShowPopupGetSomePoints(pushObject.Message);
                    }
                });
            }
        }

        private void DoGeneric(PushObject pushObject)
        {
            Settings.LastPush = pushObject;
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.IsFourground && App.customMapPage != null)
                    {
                        App.customMapPage.ShowMessage(pushObject.Message, false, "");
                    }
                });
            }
        }

        /// <summary>
        /// Settings.Logout runs even in the background; the login screen is shown only when the app
        /// is in the foreground.
        /// </summary>
        private void DoLOGOUT(PushObject pushObject)
        {
            try
            {
                bool isIos = Device.RuntimePlatform == Device.iOS;
            }
            catch { }
            Settings.Logout();
            if (App.IsFourground)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.IsFourground)
                    {
                        App.DoLogin(true);
                    }
                });
            }
        }

        /// <summary>
        /// Send position command received
        /// </summary>
        public static async void SendPosition()
        {
            try
            {
                // This updates Settings.LastValidLatitude/Longitude, which may end up as the
                // per-language default point when no fix is found.
                await GPSHelper.GetPhonePosition(false, false);
                using (var service = new RestService())
                {
                    var addressServiceRequest = new ServiceRequest_AddressGeoloc();
                    var Adddresses = await CrossGeolocator.Current.GetAddressesForPositionAsync(new Plugin.Geolocator.Abstractions.Position(Settings.LastValidLatitude, Settings.LastValidLongitude));
                    // The server call is made only when geocoding returns a list; an empty list
                    // still sends the coordinates with a blank address.
                    if (Adddresses != null)
                    {
                        var LastAddress = Adddresses.FirstOrDefault();

                        if (LastAddress != null)
                        {
                            addressServiceRequest.AdminArea = LastAddress.AdminArea;
                            addressServiceRequest.CountryCode = LastAddress.CountryCode;
                            addressServiceRequest.CountryName = LastAddress.CountryName;
                            addressServiceRequest.FeatureName = LastAddress.FeatureName;
                            addressServiceRequest.PostalCode = LastAddress.PostalCode;
                            addressServiceRequest.SubLocality = LastAddress.SubLocality;
                            addressServiceRequest.Thoroughfare = LastAddress.Thoroughfare;
                            addressServiceRequest.SubThoroughfare = LastAddress.SubThoroughfare;
                            addressServiceRequest.Locality = LastAddress.Locality;
                            addressServiceRequest.SubAdminArea = LastAddress.SubAdminArea;
                        }

                        var response = await service.SetPosition(Settings.LastValidLatitude.ToString() ?? "", Settings.LastValidLongitude.ToString() ?? "", addressServiceRequest);
                        Logger.Debug("1SAFE SendPosition " + response.Error.ToString());
                    }
                }
            }
            catch { }
        }
    }
}
