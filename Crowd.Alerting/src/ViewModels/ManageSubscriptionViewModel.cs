using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// The user's modules with their subscription state; the selected one feeds the subscribe
    /// panel.
    /// </summary>
    public class ManageSubscriptionViewModel : BaseViewModel
    {
        ObservableCollection<AppModule> appModules;
        public ObservableCollection<AppModule> AppModules
        {
            get { return appModules; }
            set { SetPropertyChanged(ref appModules, value); }
        }

        AppModule appModuleSelected;
        public AppModule AppModuleSelected
        {
            get { return appModuleSelected; }
            set { SetPropertyChanged(ref appModuleSelected, value); }
        }

        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// Cancels the Stripe subscription of the module; false when the server refuses or fails.
        /// </summary>
        public async Task<bool> UnsubscribeToSubscription(int idModule)
        {
            IsBusy = true;
            using var api = new ApiService();
            var request = new StripePostUnsubscribeStripe_IN()
            {
                IdModule = idModule
            };
            var response = await api.UnsubscribeStripe(request);
            IsBusy = false;
            return response != null && response.IsValid && response.Data;
        }
    }
}
