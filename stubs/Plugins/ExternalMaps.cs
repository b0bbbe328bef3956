// Stand-in for Plugin.ExternalMaps (Xam.Plugin.ExternalMaps), not served: a navigation request opens
// the device's maps app, recorded in DeviceState as "navigate:<name>@<lat>,<lon>?mode=<mode>" or
// "navigate:<name>@<address>?mode=<mode>".
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;
using Stubs.Device;

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType
    {
        Default,
        Walking,
        Driving
    }

    public interface IExternalMaps
    {
        Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default);
        Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default);
    }
}

namespace Plugin.ExternalMaps
{
    public static class CrossExternalMaps
    {
        static readonly Lazy<IExternalMaps> implementation = new Lazy<IExternalMaps>(() => new ExternalMapsImplementation());

        public static IExternalMaps Current => implementation.Value;
    }

    class ExternalMapsImplementation : IExternalMaps
    {
        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
        {
            var where = latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);
            return Open(name, where, navigationType);
        }

        public Task<bool> NavigateTo(string name, string street, string city, string state, string zip, string country, string countryCode, NavigationType navigationType = NavigationType.Default)
        {
            var where = string.Join(", ", new[] { street, city, state, zip, country, countryCode }.Where(s => !string.IsNullOrEmpty(s)));
            return Open(name, where, navigationType);
        }

        static Task<bool> Open(string name, string where, NavigationType navigationType)
        {
            DeviceState.Open("navigate:" + name + "@" + where + "?mode=" + navigationType.ToString().ToLowerInvariant());
            return Task.FromResult(true);
        }
    }
}
