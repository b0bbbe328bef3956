// Stand-in for Plugin.Battery (Xam.Plugin.Battery), not served: the charge is DeviceState.BatteryPercent.
using System;
using Plugin.Battery.Abstractions;
using Stubs.Device;

namespace Plugin.Battery.Abstractions
{
    public interface IBattery
    {
        int RemainingChargePercent { get; }
    }
}

namespace Plugin.Battery
{
    public static class CrossBattery
    {
        static readonly Lazy<IBattery> implementation = new Lazy<IBattery>(() => new BatteryImplementation());

        public static bool IsSupported => true;

        public static IBattery Current => implementation.Value;
    }

    class BatteryImplementation : IBattery
    {
        public int RemainingChargePercent => DeviceState.BatteryPercent;
    }
}
