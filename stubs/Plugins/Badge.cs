// Stand-in for Plugin.Badge (Xam.Plugin.Badge), not served: the number on the app icon is
// DeviceState.BadgeCount.
using System;
using Plugin.Badge.Abstractions;
using Stubs.Device;

namespace Plugin.Badge.Abstractions
{
    public interface IBadge
    {
        void SetBadge(int badgeNumber, string title = null);
        void ClearBadge();
    }
}

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        static readonly Lazy<IBadge> implementation = new Lazy<IBadge>(() => new BadgeImplementation());

        public static IBadge Current => implementation.Value;
    }

    class BadgeImplementation : IBadge
    {
        public void SetBadge(int badgeNumber, string title = null)
        {
            DeviceState.BadgeCount = badgeNumber;
        }

        public void ClearBadge()
        {
            DeviceState.BadgeCount = 0;
        }
    }
}
