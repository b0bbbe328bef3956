// Stand-in for Plugin.InAppBilling (Plugin.InAppBilling), not served: the device's store. Nothing is
// paid on this device: a purchase never completes (PurchaseAsync answers null) and the list of
// purchases is empty; only a test's own call to CrossInAppBilling.AddTestPurchase adds one. The
// products the store lists are those in CrossInAppBilling.StoreProducts (none unless the host adds them).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Pending
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string LocalizedPrice { get; set; }
        public ItemType ItemType { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public DateTime TransactionDateUtc { get; set; }
        public PurchaseState State { get; set; }
        public ItemType ItemType { get; set; }
    }

    public interface IInAppBilling
    {
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<List<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
    }

    public static class CrossInAppBilling
    {
        static readonly Lazy<IInAppBilling> implementation = new Lazy<IInAppBilling>(() => new InAppBillingImplementation());
        internal static readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();

        public static IInAppBilling Current => implementation.Value;

        /// <summary>The products the store lists for this app.</summary>
        public static List<InAppBillingProduct> StoreProducts { get; } = new List<InAppBillingProduct>();

        /// <summary>For tests only: records a completed purchase of the product, as the store would after payment.</summary>
        public static InAppBillingPurchase AddTestPurchase(string productId, ItemType itemType)
        {
            var purchase = new InAppBillingPurchase
            {
                Id = Guid.NewGuid().ToString("N"),
                ProductId = productId,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                TransactionDateUtc = DateTime.UtcNow,
                State = PurchaseState.Purchased,
                ItemType = itemType
            };
            lock (Purchases)
                Purchases.Add(purchase);
            return purchase;
        }

        /// <summary>For tests only: forgets every purchase.</summary>
        public static void ClearTestPurchases()
        {
            lock (Purchases)
                Purchases.Clear();
        }
    }

    class InAppBillingImplementation : IInAppBilling
    {
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            var products = CrossInAppBilling.StoreProducts
                .Where(p => p.ItemType == itemType && productIds.Contains(p.ProductId))
                .ToList();
            return Task.FromResult<IEnumerable<InAppBillingProduct>>(products);
        }

        public Task<List<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (CrossInAppBilling.Purchases)
                return Task.FromResult(CrossInAppBilling.Purchases.Where(p => p.ItemType == itemType).ToList());
        }

        /// <summary>No payment can be made on this device, so the purchase does not go through.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }
    }
}
