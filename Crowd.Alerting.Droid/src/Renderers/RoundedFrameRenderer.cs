/*
 * Draws a RoundedFrame on Android as a filled rounded rectangle in the element's background
 * colour, beneath the normal frame drawing. Drawing is switched on when an element attaches, and
 * every property change asks for a redraw.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Crowd.Alerting.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;
using Rect = Android.Graphics.Rect;

[assembly: ExportRenderer(typeof(RoundedFrame), typeof(Crowd.Alerting.Droid.Renderers.RoundedFrameRenderer))]

namespace Crowd.Alerting.Droid.Renderers
{
    public class RoundedFrameRenderer : FrameRenderer
    {
        public static void Init()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);

            // A ViewGroup skips its own drawing unless this flag is cleared, and without it the
            // Draw override would not paint the rounded shape.
            SetWillNotDraw(false);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == RoundedFrame.CornerRadiusProperty.PropertyName)
                Invalidate();

            Invalidate();
        }

        public override void Draw(Canvas canvas)
        {
            var element = Element as RoundedFrame;

            var rect = new Rect();
            var paint = new Paint
            {
                Color = element.BackgroundColor.ToAndroid(),
                AntiAlias = true
            };

            GetDrawingRect(rect);

            // CornerRadius is in Forms units and is scaled by pixel width over element width: a
            // frame 300 px wide for 100 units gives a factor of 3, so a radius of 10 draws as 30
            // px.
            float fraction = (float)(rect.Width() / Element.Width);
            float cornerRadius = fraction * (float)element.CornerRadius;

            canvas.DrawRoundRect(new RectF(rect), cornerRadius, cornerRadius, paint);

            base.Draw(canvas);

            // Clearing the native background after drawing leaves the rounded rectangle as the
            // only fill on later draws.
            SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
        }
    }
}
