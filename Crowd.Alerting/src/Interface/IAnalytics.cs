/*
 * Declares logging of content items and of screen events with an event id.
 */
namespace Crowd.Alerting.Interface
{
    public interface IAnalytics
    {
        void LogAnalytics(string ItemId, string ItemName, string ContentType);
        void LogEvent(string screenName, string screenClass, string eventId);
    }
}
