/*
 * Declares progress display, dismissal, and awaitable success and error messages defaulting to
 * 1000 and 3000 millisecond delays.
 */
using System.Threading.Tasks;

namespace Crowd.Alerting.Interface
{
    public interface IHUDProvider
    {
        void DisplayProgress(string message = "");
        Task DisplaySuccess(string message, int millisecondsDelay = 1000);
        Task DisplayError(string message, int millisecondsDelay = 3000);
        void Dismiss();
    }
}
