using Crowd.Alerting.Models;

namespace Crowd.Alerting.Helpers
{
    /// <summary>
    /// Reads the account the app is logged in with from the settings.
    /// </summary>
    public class AccountReader
    {
        public User Account => Settings.UserLoggedIn;

        public bool IsLoggedIn => Settings.IsLoggedIn;
    }
}
