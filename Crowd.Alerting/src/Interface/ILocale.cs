/*
 * Declares one call that returns the current locale as a string.
 */
namespace Crowd.Alerting.Interface
{
    public interface ILocale
    {
        string GetCurrent();
    }
}
