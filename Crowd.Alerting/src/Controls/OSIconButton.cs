using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Button drawn as a rounded, coloured frame holding an optional SVG icon (Icon, e.g.
    /// "mail.svg") and a caption (TextButton). A tap raises OnButtonClicked while it is enabled.
    /// </summary>
    public class OSIconButton : ContentView
    {
        public static readonly BindableProperty TextButtonProperty = BindableProperty.Create(
            nameof(TextButton), typeof(string), typeof(OSIconButton), null);

        public static readonly BindableProperty BackColorProperty = BindableProperty.Create(
            nameof(BackColor), typeof(Color), typeof(OSIconButton), Color.Gray);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon), typeof(string), typeof(OSIconButton), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(OSIconButton), Color.White);

        public event EventHandler OnButtonClicked;

        public string TextButton
        {
            get { return (string)GetValue(TextButtonProperty); }
            set { SetValue(TextButtonProperty, value); }
        }

        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public OSIconButton()
        {
            var icon = new IconSVG { WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(IconSVG.ResourceIdProperty, new Binding(nameof(Icon), source: this));
            icon.SetBinding(IconSVG.ColorSVGProperty, new Binding(nameof(TextColor), source: this));
            icon.SetBinding(IsVisibleProperty, new Binding(nameof(Icon), source: this, converter: new Converter.VisibleConverter()));

            var caption = new Label
            {
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(TextButton), source: this));
            caption.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));

            var frame = new Frame
            {
                CornerRadius = 8,
                HasShadow = false,
                Padding = new Thickness(15, 5),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { icon, caption }
                }
            };
            frame.SetBinding(BackgroundColorProperty, new Binding(nameof(BackColor), source: this));
            Content = frame;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                if (IsEnabled)
                    OnButtonClicked?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }
    }
}
