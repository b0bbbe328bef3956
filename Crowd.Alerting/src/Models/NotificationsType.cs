/*
 * Enumerates five notification categories; the first, COMMUNICATION, has underlying value zero.
 */
namespace Crowd.Alerting.Models 
{
    public enum NotificationsType
    {
        COMMUNICATION,
        ALERT,
        REQUESTSERVICE,
        GENERIC,
        GAME
    }
}
