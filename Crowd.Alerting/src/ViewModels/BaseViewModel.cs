/*
 * Base view model that pages' view models inherit. It holds a busy flag, a replaceable
 * cancellation source and a runner that executes work off the UI thread. Failures are posted
 * through MessagingCenter under Messages.ExceptionOccurred. Most other methods open a RestService
 * or ApiService, make one call, dispose it, and reduce the response to a bool, tuple, list or
 * string. Busy is a disposable scope that sets IsBusy for the length of a using block.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;
using Xamarin.Forms;
using Crowd.Alerting.Services;
using System.Net;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Crowd.Alerting.Models;
using System.Runtime.CompilerServices;
using Crowd.Alerting.Request;
using Newtonsoft.Json;
using Crowd.Alerting.Interface;

namespace Crowd.Alerting.ViewModels
{
    public class BaseViewModel : BaseNotify
    {
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            // Also raises a change for IsNotBusy so bindings to that property refresh whenever
            // IsBusy changes.
            set { SetPropertyChanged(ref _isBusy, value); SetPropertyChanged("IsNotBusy"); }
        }

        public bool OnboardingAvailable
        {
            get
            {
                // False both when the steps list is null and when it is empty.
                return App.OnBoardingSteps != null && App.OnBoardingSteps.Any();
            }
        }


        ObservableCollection<AppGroupService> groupServiceList = new ObservableCollection<AppGroupService>();

        public ObservableCollection<AppGroupService> GroupServiceList
        {
            get { return groupServiceList; }
            set { SetPropertyChanged(ref groupServiceList, value); }
        }
        public Action<Exception> OnTaskException { get; set; }
        /// <summary>
        /// Expects a task that has not been started yet, because it calls Start on it. Nothing runs
        /// when the network is unreachable or cancellation was already requested. Errors are
        /// reported only through NotifyException and are never rethrown to the caller.
        /// </summary>
        public async Task RunSafe(Task task, bool notifyOnError = true, [CallerMemberName]string caller = "")
        {
            if (!App.IsNetworkReachable)
            {
                // The offline case always posts a WebException, even when notifyOnError is false.
                MessagingCenter.Send(this, Messages.ExceptionOccurred, (Exception)new WebException("Please connect to the Information Super Highway"));
                return;
            }

            Exception taskException = null;
            try
            {
                // Starting and waiting inside Task.Run keeps the blocking Wait off the calling
                // thread, while the await still completes after the task finishes.
                await Task.Run(() =>
                {
                    if (!CancellationToken.IsCancellationRequested)
                    {
                        task.Start();
                        task.Wait();
                    }
                });
            }
            catch (TaskCanceledException)
            {
                //do nothing TaskCanceledException
            }
            catch (AggregateException aex)
            {
                // Wait wraps failures in AggregateException, so this walks to the deepest inner
                // exception. For example, an AggregateException around an HttpRequestException
                // around a SocketException reports the SocketException.
                var ex = aex.InnerException;
                while (ex.InnerException != null)
                    ex = ex.InnerException;
                taskException = ex;
            }
            catch (Exception ex)
            {
                taskException = ex;
            }

            if (taskException != null)
            {
                // Canceled tasks leave taskException null, so they are never reported.
                if (notifyOnError)
                    NotifyException(taskException);
            }

        }

        /// <summary>
        /// Pages subscribed to Messages.ExceptionOccurred receive the exception with this view
        /// model as the sender.
        /// </summary>
        public void NotifyException(Exception exception)
        {
            MessagingCenter.Send(this, Messages.ExceptionOccurred, exception);
        }


        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        /// <summary>
        /// After cancelling, a fresh source is created, so later reads of CancellationToken return
        /// a token that is not cancelled and RunSafe can run work again. Tokens handed out earlier
        /// stay cancelled.
        /// </summary>
        public virtual void CancelTasks()
        {
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                if (CancellationToken.CanBeCanceled)
                {
                    _cancellationTokenSource.Cancel();
                    _cancellationTokenSource = new CancellationTokenSource();
                }
            }
        }

        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// On success the translations are cached as JSON under the 1SafeTranslations name and also
        /// kept in memory on App. On error neither is touched and false is returned.
        /// </summary>
        public async Task<bool> GetAllLabelsByLanguageDescrBasePage()
        {
            using var server = new RestService();
            var response = await server.GetAllLabelsByLanguageDescr();
            if (!response.Error)
            {
                string load1 = JsonConvert.SerializeObject(response.DataObject);
                ISaveLoadFileShared.SaveFile("1SafeTranslations", load1);
                App.Translations = response.DataObject;
            }
            return !response.Error;
        }

        public async Task<bool> UpdateUserLanguage()
        {
            using var server = new RestService();
            var response = await server.UpdateUserLanguage();
            return !response.Error;
        }

        public async Task<List<AppModule>> GetActiveModule()
        {
            using var aClient = new ApiService();
            var response = await aClient.GetActiveModule();
            // Callers must handle null, which stands for any invalid response.
            if (response.IsValid)
                return response.Data;
            else
                return null;
        }

        /// <summary>
        /// Returns the service's success flag together with its error code, so callers can show why
        /// a voucher was rejected.
        /// </summary>
        public async Task<(bool, string)> SubscribeWithCode(int idModule, string voucherCode)
        {
            using var aClient = new ApiService();
            var request = new Module_SubscribeWithCode_IN()
            {
                Code = voucherCode,
                IdModule = idModule
            };
            var response = await aClient.SubscribeWithCode(request);
            return (response.Data, response.ErrorCode);
        }
        public async Task<(bool, string)> SubscribeWithCode_IOS(int idModule, string productId, string transactionId, string signature)
        {
            using var aClient = new ApiService();
            // The end date is set thirteen months from now: one year of subscription plus one
            // month of tolerance.
            var request = new Module_SubscribeWithCode_IOS_IN()
            {
                IdModule = idModule,
                StartDate = DateTime.Now,
                EndDate = DateTime.Now.AddYears(1).AddMonths(1),//one month tolerance
                InAppProductId = productId,
                InAppSignature = signature,
                InAppTransactionId = transactionId
            };
            var response = await aClient.SubscribeInAppIOS(request);

            return (response.Data, response.ErrorCode);
        }
        public async Task<(bool, string)> UnsubscribeWithCode_IOS(int idModule)
        {
            using var aClient = new ApiService();
            var request = new Module_UnSubscribe_IOS_IN()
            {
                IdModule = idModule
            };
            var response = await aClient.UnsubscribeInAppIOS(request);
            return (response.Data, response.ErrorCode);
        }

        public async Task<string> SubscribeToModule(int idModule, bool trialPeriod)
        {
            // IsBusy is set by hand here rather than with a Busy scope, so it is reset only when
            // CreateStripeSession returns normally.
            IsBusy = true;
            using var aClient = new ApiService();
            var request = new StripePostCreateStripeSession_IN()
            {
                IdModule = idModule,
                TrialPeriod = trialPeriod
            };
            var response = await aClient.CreateStripeSession(request);
            IsBusy = false;
            if (response.IsValid)
                return response.Data;
            // An empty string, not null, signals that no session was created.
            return "";

        }
        public async Task<List<UserVehicle>> GetUserVehicle(string IDUser)
        {
            // This and the following wrappers return DataObject directly without checking the
            // response's Error flag, unlike the two SafeNet link methods at the end.
            using var server = new RestService();
            var response = await server.GetUserVehicle(IDUser);
            return response.DataObject;
        }
        public async Task<bool> DeleteUserVehicle(string ID)
        {
            using var server = new RestService();
            var response = await server.DeleteUserVehicle(ID);
            return response.DataObject;
        }
        public async Task<bool> InsertUserVehicle(string IDUser, string vehicleName, string vehiclePhoto, string vehiclePlatePhoto)
        {
            using var server = new RestService();
            var response = await server.InsertUserVehicle(IDUser, vehicleName, vehiclePhoto, vehiclePlatePhoto);

            return response.DataObject;
        }
        public async Task<bool> UpdateUserFlag(DateTime? FlagPersonalDataProtection, DateTime? FlagTermsOfUse, DateTime? FlagLicenseRestriction)
        {
            using var server = new RestService();
            var response = await server.UpdateUserFlag(FlagPersonalDataProtection, FlagTermsOfUse, FlagLicenseRestriction);
            return response.DataObject;
        }
        public async Task<bool> Request1SAFEActivation()
        {
            using var server = new RestService();
            var response = await server.Request1SAFEActivation();
            return response.DataObject;
        }
        /// <summary>
        /// Save true state into user flags if already rated the app
        /// </summary>
        public async Task<bool> SetAlreadyRateApp()
        {
            using var server = new RestService();
            var response = await server.SetAlreadyRateApp();
            return response.DataObject;
        }

        public async Task<bool> SetCertifiedUsersIsWorking(bool isWorking)
        {
            using var server = new RestService();
            // When no user is logged in, the server is never called and false is returned.
            if (Helpers.Settings.IsLoggedIn && Helpers.Settings.UserLoggedIn != null)
            {
                var response = await server.SetCertifiedUsersIsWorking(Helpers.Settings.UserLoggedIn.ID, isWorking);
                return response.DataObject;
            }
            return false;
        }

        /// <summary>
        /// Turns latitude and longitude strings into the first address the geolocator finds.
        /// Returns null on any exception or when the address list is null. Returns an empty request
        /// object when the list is empty.
        /// </summary>
        public async Task<ServiceRequest_AddressGeoloc> GetTripPositionAddress(string LAT, string LON)
        {
            try
            {
                ServiceRequest_AddressGeoloc addressServiceRequest = new ServiceRequest_AddressGeoloc();

                // Coordinates may arrive with either a comma or a point as the decimal separator.
                // Each branch parses once, and if the result has no fraction it reparses with the
                // other separator. A true whole-number coordinate such as "45" parses the same
                // either way.
                double lat = 0, lon = 0;
                try
                {
                    // tries with comma decimal separator
                    lat = Convert.ToDouble(LAT);
                    lon = Convert.ToDouble(LON);

                    // if truncated value is equal to itself, then we should try with other separator
                    if (Math.Truncate(lat) == lat)
                    {
                        // Reached when the current culture parsed the string but read it as a
                        // whole number, which can happen when the separator is not the culture's
                        // decimal one.
                        lat = Convert.ToDouble(LAT.Replace(",", "."), CultureInfo.InvariantCulture);
                        lon = Convert.ToDouble(LON.Replace(",", "."), CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    // tries with point decimal separator
                    lat = Convert.ToDouble(LAT.Replace(",", "."));
                    lon = Convert.ToDouble(LON.Replace(",", "."));

                    // if truncated value is equal to itself, then we should try with other separator
                    if (Math.Truncate(lat) == lat)
                    {
                        lat = Convert.ToDouble(LAT.Replace(".", ","));
                        lon = Convert.ToDouble(LON.Replace(".", ","));
                    }
                }

                // Any exception from the geocoder lands in the outer catch and yields null.
                var addressses = await Plugin.Geolocator.CrossGeolocator.Current.GetAddressesForPositionAsync(new Plugin.Geolocator.Abstractions.Position(lat, lon), null);

                if (addressses != null)
                {
                    // Only the first candidate address is used; any others are ignored.
                    var address = addressses.FirstOrDefault();

                    if (address != null)
                    {
                        addressServiceRequest.AdminArea = address.AdminArea;
                        addressServiceRequest.CountryCode = address.CountryCode;
                        addressServiceRequest.CountryName = address.CountryName;
                        addressServiceRequest.FeatureName = address.FeatureName;
                        addressServiceRequest.PostalCode = address.PostalCode;
                        addressServiceRequest.SubLocality = address.SubLocality;
                        addressServiceRequest.Thoroughfare = address.Thoroughfare;
                        addressServiceRequest.SubThoroughfare = address.SubThoroughfare;
                        addressServiceRequest.Locality = address.Locality;
                        addressServiceRequest.SubAdminArea = address.SubAdminArea;
                    }

                    return addressServiceRequest;
                }
            }
            catch
            {
                // do nothing
                // sometimes the GetAddressesForPositionAsync may provide an exception here
            }

            return null;

        }

        public async Task<string> UnsubscribeUserByPhoneOnAPP()
        {
            using var server = new RestService();
            var response = await server.UnsubscribeUserByPhoneOnAPP();
            return response.DataObject;
        }

        public async Task<bool> RefuseSafenetLinks(Guid id)
        {
            using var server = new RestService();
            var response = await server.RefuseSafenetLinks(id);
            // A failed call is mapped to false, so callers cannot tell a server error from a
            // refusal the server declined.
            if (response.Error)
            {
                return false;
            }
            return response.DataObject;
        }
        public async Task<bool> ApproveSafeNetLink(Guid id)
        {
            using var server = new RestService();
            var response = await server.ApproveSafenetLinks(id);
            if (response.Error)
            {
                return false;
            }
            return response.DataObject;
        }
    }
    /// <summary>
    /// Meant for a using block: construction sets IsBusy true and Dispose sets it false, so the
    /// flag is cleared even if the block throws.
    /// </summary>
    public class Busy : IDisposable
    {
        readonly BaseViewModel _viewModel;
        readonly object _sync = new object();
        public Busy(BaseViewModel viewModel)
        {
            _viewModel = viewModel;
            // The lock object belongs to each Busy instance, so it orders only the two writes made
            // by that one scope.
            lock (_sync)
            {
                _viewModel.IsBusy = true;
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _viewModel.IsBusy = false;
            }
        }
    }
}
