using System.Threading.Tasks;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.Helpers
{
	public class PushHelper
	{
		private static PushHelper _shared;
		public static PushHelper Shared => _shared ?? (_shared = new PushHelper());

		private int CountTokenChanged { get; set; }

		public PushHelper()
		{
			CountTokenChanged = 0;
		}

		/// <summary>
		/// async void: callers cannot await this and an exception from registration is not returned
		/// to them.
		/// </summary>
		public async void Settings_PushTokenDidChange(bool force = false)
		{
			//SOLO 1 volta all'avvio andiamo a registrare nel SERVER, usiamo un contatore
			//se deve essere forzato perchè magari sto effettuando login JUST NOW
			if (CountTokenChanged == 0 || force)
			{
				var token = Settings.PushToken;

				// An empty token neither registers nor counts, so a later token change can still
				// register.
				if (string.IsNullOrEmpty(token))
					return;

				int savenow = CountTokenChanged;
				CountTokenChanged = savenow + 1;

				var userId = string.Empty;
				var user = Settings.UserLoggedIn;
				if (user != null)
				{
					userId = user.ID;
				}

				using (var service = new RestService())
				{
					await service.RegisterDevice(token, userId);
				}
			}
		}

		public async Task<bool> UnregisterDevice(string idUser)
		{
			var token = Settings.PushToken;

			// With no token there is nothing to unregister, so this counts as success.
			if (string.IsNullOrEmpty(token))
				return true;

			using (var service = new RestService())
			{
				return !(await service.UnregisterDevice(token, idUser)).Error;
			}
		}
	}
}
