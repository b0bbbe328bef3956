// Stand-in for Plugin.StoreReview (Plugin.StoreReview), not served: opening the store page is recorded
// in DeviceState as "market://details?id=<appId>", the in-app review prompt as "store-review:".
using System;
using Stubs.Device;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
        void RequestReview();
    }

    public static class CrossStoreReview
    {
        static readonly Lazy<IStoreReview> implementation = new Lazy<IStoreReview>(() => new StoreReviewImplementation());

        public static bool IsSupported => true;

        public static IStoreReview Current => implementation.Value;
    }

    class StoreReviewImplementation : IStoreReview
    {
        public void OpenStoreReviewPage(string appId)
        {
            DeviceState.Open("market://details?id=" + appId);
        }

        public void RequestReview()
        {
            DeviceState.Open("store-review:");
        }
    }
}
