/*
 * Extends the Forms Image with a border thickness and border colour, both stored as two-way
 * bindable properties so XAML, styles and bindings can set them; the wrappers below only read and
 * write the property store.
 */
using Xamarin.Forms;
using Crowd.Alerting.Services;

namespace Crowd.Alerting.Renderers
{
    public class ImageCircle : Image
    {
        public ImageCircle()
        { }


        /// <summary>
        /// The generic Create overload takes the property name from the lambda; default(int) leaves
        /// the border at 0 until it is set.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create<ImageCircle, int>(
           p => p.BorderThickness, default(int), BindingMode.TwoWay);

        public int BorderThickness
        {
            set 
            {
                SetValue(BorderThicknessProperty, value);
            }
            get 
            {
                return (int)GetValue(BorderThicknessProperty);
            }
        }

        /// <summary>
        /// The default colour comes from Constants.Blue rather than Color.Default.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<ImageCircle, Color>(
            p => p.BorderColor, Constants.Blue, BindingMode.TwoWay);

        public Color BorderColor
        {
            set
            {
                SetValue(BorderColorProperty, value);
            }
            get
            {
                return (Color)GetValue(BorderColorProperty);
            }
        }
    }
}
