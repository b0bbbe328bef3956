using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using Plugin.InAppBilling;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// Store purchases of the module subscriptions through the billing plugin. A purchase counts
    /// only when the store confirms it; the server is then told about it.
    /// </summary>
    public class InAppBillingHelper
    {
        /// <summary>
        /// The store's description of a product; an empty list when the store does not know it.
        /// </summary>
        public async Task<List<InAppBillingProduct>> GetProductInfoAsync(string productId)
        {
            try
            {
                var products = await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, productId);
                return products?.ToList() ?? new List<InAppBillingProduct>();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return new List<InAppBillingProduct>();
            }
        }

        /// <summary>
        /// True when the store lists a purchase of the subscription for this account.
        /// </summary>
        public async Task<bool> WasItemPurchased(string productId)
        {
            try
            {
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);
                return purchases?.Any(p => p.ProductId == productId) == true;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Whether the App Store subscription is still active.
        /// </summary>
        public Task<bool> Check_IOS_Subscription(string productId)
        {
            return WasItemPurchased(productId);
        }

        /// <summary>
        /// Buys the subscription in the store and, once the store confirms, subscribes the user to
        /// the module on the server. False when the purchase is cancelled, refused or not
        /// confirmed.
        /// </summary>
        public async Task<bool> PurchaseItem(string productId, int idModule)
        {
            try
            {
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription);
                if (purchase == null)
                    return false;

                using (var aClient = new ApiService())
                {
                    var request = new Module_SubscribeWithCode_IOS_IN()
                    {
                        IdModule = idModule,
                        StartDate = DateTime.Now,
                        EndDate = DateTime.Now.AddYears(1).AddMonths(1),
                        InAppProductId = productId,
                        InAppSignature = purchase.PurchaseToken,
                        InAppTransactionId = purchase.Id
                    };
                    var response = await aClient.SubscribeInAppIOS(request);
                    return response.IsValid && response.Data;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                return false;
            }
        }
    }
}
