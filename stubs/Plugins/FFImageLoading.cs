// Stand-in for FFImageLoading (Xamarin.FFImageLoading.Forms, .Transformations, .Svg.Forms), not
// served: CachedImage is a Forms Image that also carries how long its download may be cached.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage), default(TimeSpan?));

        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }
    }
}

namespace FFImageLoading.Transformations
{
    /// <summary>Crops an image to a circle (named by the app's usings only).</summary>
    public class CircleTransformation
    {
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }
    }
}

namespace FFImageLoading.Svg.Forms
{
    /// <summary>A cached image whose source is an SVG (named by an xmlns only).</summary>
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
