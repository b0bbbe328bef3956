/*
 * Declares a single logout call with no arguments or result.
 */
namespace Crowd.Alerting.Interface
{
    public interface ILoginManager
    {
        void Logout();
    }
}
