/*
 * Defines a reusable top bar layout configured through bindable properties: a left and a right
 * image, each given either as an ImageSource or as an SVG string, a title, and a flag for the
 * right image. The public properties are thin wrappers over the static BindableProperty fields, so
 * values set in XAML, by binding or in code share one store. The private tap handlers re-raise
 * taps as the bar's own left and right events, with the bar itself as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Controls
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class TopBar : StackLayout
    {
        /// <summary>
        /// LeftImage and LeftImageSVG are two separate inputs for the left icon, one an ImageSource
        /// and one a string; both start null and flow one way from the binding source.
        /// </summary>
        public static readonly BindableProperty LeftImageProperty = BindableProperty.Create(
            propertyName: nameof(LeftImage),
            returnType: typeof(ImageSource),
            declaringType: typeof(TopBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty LeftImageSVGProperty = BindableProperty.Create(
           propertyName: nameof(LeftImageSVG),
           returnType: typeof(string),
           declaringType: typeof(TopBar),
           defaultValue: null,
           defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The only property bound TwoWay by default, so a value set on the control is written back
        /// to a bound source; each change also runs TitlePropertyChanged.
        /// </summary>
        public static readonly BindableProperty TitleTopBarProperty = BindableProperty.Create(
            propertyName: nameof(TitleTopBar),
            returnType: typeof(string),
            declaringType: typeof(TopBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TitlePropertyChanged);

        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(
            propertyName: nameof(RightImage),
            returnType: typeof(ImageSource),
            declaringType: typeof(TopBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty RightImageSVGProperty = BindableProperty.Create(
            propertyName: nameof(RightImageSVG),
            returnType: typeof(string),
            declaringType: typeof(TopBar),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Starts false, while every other property here starts null.
        /// </summary>
        public static readonly BindableProperty RightImageVisibleProperty = BindableProperty.Create(
            propertyName: nameof(RightImageVisible),
            returnType: typeof(bool),
            declaringType: typeof(TopBar),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Going through GetValue and SetValue, rather than a backing field, keeps bindings, styles
        /// and direct assignments on the same stored value.
        /// </summary>
        public ImageSource LeftImage
        {
            get
            {
                return (ImageSource)GetValue(LeftImageProperty);
            }
            set
            {
                SetValue(LeftImageProperty, value);
            }
        }

        public string LeftImageSVG
        {
            get
            {
                return (string)GetValue(LeftImageSVGProperty);
            }
            set
            {
                SetValue(LeftImageSVGProperty, value);
            }
        }

        public string TitleTopBar
        {
            get
            {
                return (string)GetValue(TitleTopBarProperty);
            }
            set
            {
                SetValue(TitleTopBarProperty, value);
            }
        }

        /// <summary>
        /// Writes the new value back through TitleTopBar as a string; the null-conditional keeps a
        /// null title null instead of throwing.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TopBar)bindable).TitleTopBar = newValue?.ToString();
        }

        public ImageSource RightImage
        {
            get
            {
                return (ImageSource)GetValue(RightImageProperty);
            }
            set
            {
                SetValue(RightImageProperty, value);
            }
        }

        public string RightImageSVG
        {
            get
            {
                return (string)GetValue(RightImageSVGProperty);
            }
            set
            {
                SetValue(RightImageSVGProperty, value);
            }
        }

        public bool RightImageVisible
        {
            get
            {
                return (bool)GetValue(RightImageVisibleProperty);
            }
            set
            {
                SetValue(RightImageVisibleProperty, value);
            }
        }

        /// <summary>
        /// Handlers get the standard sender and EventArgs pair, with the TopBar as sender.
        /// </summary>
        public delegate void LeftItemClicked(object sender, EventArgs e);

        public event LeftItemClicked OnLeftItemClicked;

        public delegate void RightItemClicked(object sender, EventArgs e);

        public event RightItemClicked OnRightItemClicked;

        /// <summary>
        /// InitializeComponent loads the XAML half of this partial class, which the XamlCompilation
        /// attribute compiles at build time.
        /// </summary>
        public TopBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Swaps the incoming sender for this control but passes the tap's EventArgs through
        /// unchanged; with no subscriber, the null-conditional makes the tap do nothing.
        /// </summary>
        private void Left_Tapped(object sender, EventArgs e)
        {
            OnLeftItemClicked?.Invoke(this, e);
        }

        /// <summary>
        /// Mirrors Left_Tapped for OnRightItemClicked.
        /// </summary>
        private void Right_Tapped(object sender, EventArgs e)
        {
            OnRightItemClicked?.Invoke(this, e);
        }
    }
}
