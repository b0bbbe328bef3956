// Stand-in for Plugin.Share (Plugin.Share), not served: a share opens the device's share sheet, which
// is recorded in DeviceState as "share:<text> <url>".
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;
using Stubs.Device;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public static class CrossShare
    {
        static readonly Lazy<IShare> implementation = new Lazy<IShare>(() => new ShareImplementation());

        public static bool IsSupported => true;

        public static IShare Current => implementation.Value;
    }

    class ShareImplementation : IShare
    {
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            var text = message.Text ?? "";
            if (!string.IsNullOrEmpty(message.Url))
                text = text.Length == 0 ? message.Url : text + " " + message.Url;
            DeviceState.Open("share:" + text);
            return Task.FromResult(true);
        }
    }
}
