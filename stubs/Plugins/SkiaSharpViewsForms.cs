// Stand-in for SkiaSharp.Views.Forms, not served: the app names this namespace in a using only
// (its SVG icons are drawn by Crowd.Alerting.Controls.IconSVG without a canvas view), so it holds
// just the kinds of touch a SkiaSharp view reports.
namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited,
        WheelChanged
    }
}
