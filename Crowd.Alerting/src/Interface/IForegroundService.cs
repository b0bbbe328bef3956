/*
 * Declares a paired start and stop call for a foreground service.
 */
namespace Crowd.Alerting.Interface
{
    public interface IForegroundService
    {
        void StartService1SAFENET();
        void StopService1SAFENET();
    }
}
