// Stand-in for the Android platform (Mono.Android): Android.Views, Android.Graphics and Android.Webkit members that
// the Android head's renderers use. Nothing is drawn on a screen: a Canvas records what is drawn on it.
using System.Collections.Generic;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;

        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
    }

    public class RectF
    {
        public float Left, Top, Right, Bottom;

        public RectF(Rect r) { Left = r.Left; Top = r.Top; Right = r.Right; Bottom = r.Bottom; }
    }

    public class Paint
    {
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
    }

    /// <summary>Records the drawing operations made on it.</summary>
    public class Canvas
    {
        public List<string> Operations { get; } = new List<string>();

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint)
        {
            Operations.Add($"roundrect {rect.Left},{rect.Top},{rect.Right},{rect.Bottom} r={rx},{ry} {paint.Color}");
        }
    }
}

namespace Android.Views
{
    public class View
    {
        bool drawPending;

        public View(Android.Content.Context context) { Context = context; }

        public Android.Content.Context Context { get; }
        public bool WillNotDraw { get; private set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }
        /// <summary>Size in pixels, set by the (headless) layout.</summary>
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        /// <summary>The operations of the last Draw.</summary>
        public Android.Graphics.Canvas LastCanvas { get; private set; }

        public void SetWillNotDraw(bool willNotDraw) { WillNotDraw = willNotDraw; }
        public void SetBackgroundColor(Android.Graphics.Color color) { BackgroundColor = color; }
        public void GetDrawingRect(Android.Graphics.Rect outRect) { outRect.Set(0, 0, Width, Height); }

        /// <summary>Schedules a Draw on the UI thread (one pending at a time) unless the view does not draw.</summary>
        public void Invalidate()
        {
            if (WillNotDraw || drawPending)
                return;
            drawPending = true;
            Android.App.AndroidDevice.RunOnUiThread(() =>
            {
                drawPending = false;
                var canvas = new Android.Graphics.Canvas();
                Draw(canvas);
                LastCanvas = canvas;
            });
        }

        public virtual void Draw(Android.Graphics.Canvas canvas) { }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Android.Content.Context context) : base(context) { SetWillNotDraw(true); }
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
    }

    /// <summary>A web view that remembers what it was asked to load.</summary>
    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Html { get; private set; }

        public void LoadUrl(string url) { Url = url; }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; Html = data; }
    }
}
