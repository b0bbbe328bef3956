// Custom BoxView - https://forums.xamarin.com/discussion/66106/boxviews-with-rounder-corners/p2

using Xamarin.Forms;

namespace Crowd.Alerting.Renderers
{
    public class RoundedBox : BoxView
    {
        #region Fields
        /// <summary>
        /// These are plain backing fields, not bindable properties, so StrokeWidth and StrokeColor
        /// cannot be binding targets and raise no change notification.
        /// </summary>
        float _StrokeWidth;
        Color _StrokeColor;
        #endregion

        #region BindableProperties
        /// <summary>
        /// The name string must match the CornerRadius property below, and the default is the
        /// double literal 0.0 so the (double) cast in the getter succeeds.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
           BindableProperty.Create("CornerRadius", typeof(double), typeof(RoundedBox), 0.0, BindingMode.TwoWay);
        #endregion

        #region Properties
        public double CornerRadius
        {
            set { SetValue(CornerRadiusProperty, value); }
            get { return (double)GetValue(CornerRadiusProperty); }
        }

        public float StrokeWidth
        {
            get { return _StrokeWidth; }
            set { _StrokeWidth = value; }
        }

        public Color StrokeColor
        {
            get { return _StrokeColor; }
            set { _StrokeColor = value; }
        }
        #endregion
    }
}
