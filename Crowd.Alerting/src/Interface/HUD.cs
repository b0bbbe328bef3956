/*
 * Disposing an instance dismisses the platform HUD, so a using block hides it on exit; the
 * provider is resolved once and cached statically.
 */
using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Interface
{
    public class HUD : IDisposable
    {
        private static IHUDProvider _hud;
        public static IHUDProvider Hud => _hud ?? (_hud = DependencyService.Get<IHUDProvider>());

        public void Dispose()
        {
            Hud.Dismiss();
        }
    }
}
