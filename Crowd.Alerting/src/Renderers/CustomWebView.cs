/*
 * Subclass of WebView that declares no members of its own.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Renderers
{
    public class CustomWebView : WebView
    {
    }
}
