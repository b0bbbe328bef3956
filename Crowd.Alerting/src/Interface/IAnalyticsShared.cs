/*
 * Static pass-throughs that resolve the platform IAnalytics service on each call and forward
 * analytics items and screen events to it unchanged.
 */
namespace Crowd.Alerting.Interface
{
    public class IAnalyticsShared
    {
        public static void LogAnalytics(string ItemId, string ItemName, string ContentType)
        {
            Xamarin.Forms.DependencyService.Get<IAnalytics>().LogAnalytics(ItemId, ItemName, ContentType);
        }
        public static void LogEvent(string screenName, string screenClass, string eventId)
        {
            Xamarin.Forms.DependencyService.Get<IAnalytics>().LogEvent(screenName, screenClass, eventId);
        }
    }
}
