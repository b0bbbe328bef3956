/*
 * Android renderer for the shared CustomWebView. Once the native WebView exists, it enables pinch
 * zoom without the on-screen zoom buttons, and lays pages out at full width, zoomed out to fit the
 * screen.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Crowd.Alerting.Droid.Renderers;

[assembly: ExportRenderer(typeof(Crowd.Alerting.Renderers.CustomWebView), typeof(CustomWebViewRenderer))]

namespace Crowd.Alerting.Droid.Renderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.DisplayZoomControls = false;
                Control.Settings.LoadWithOverviewMode = true;
                Control.Settings.UseWideViewPort = true;
            }
        }
    }
}
