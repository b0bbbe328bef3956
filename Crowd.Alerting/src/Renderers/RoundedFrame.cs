/*
 * Extends Frame like RoundedBox does: CornerRadius is a two-way bindable double starting at 0.0,
 * while StrokeWidth and StrokeColor sit in plain fields outside binding.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Renderers
{
    public class RoundedFrame : Frame
    {
        #region Fields
        float _StrokeWidth;
        Color _StrokeColor;
        #endregion

        #region Bindable Fields
        /// <summary>
        /// The default must stay a double so the getter's cast holds.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create("CornerRadius", typeof(double), typeof(RoundedFrame), 0.0, BindingMode.TwoWay);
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
