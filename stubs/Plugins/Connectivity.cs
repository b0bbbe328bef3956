// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity), not served: the network state is
// DeviceState.IsConnected, and its changes are raised as ConnectivityChanged.
using System;
using Plugin.Connectivity.Abstractions;
using Stubs.Device;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<IConnectivity> implementation = new Lazy<IConnectivity>(() => new ConnectivityImplementation());

        public static bool IsSupported => true;

        public static IConnectivity Current => implementation.Value;
    }

    class ConnectivityImplementation : IConnectivity
    {
        public ConnectivityImplementation()
        {
            // The platform delivers the change on the main thread.
            DeviceState.ConnectivityChanged += connected => Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected }));
        }

        public bool IsConnected => DeviceState.IsConnected;

        public event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
