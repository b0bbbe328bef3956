using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// Message bar: Open(message) shows the message, Close() hides it. It is shown while IsOpen
    /// is true.
    /// </summary>
    public class SnackBar : ContentView
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(
            nameof(IsOpen), typeof(bool), typeof(SnackBar), false,
            propertyChanged: (bindable, oldValue, newValue) => ((SnackBar)bindable).IsVisible = (bool)newValue);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(
            nameof(Message), typeof(string), typeof(SnackBar), null);

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public SnackBar()
        {
            IsVisible = false;
            var label = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            Content = new Frame
            {
                BackgroundColor = Color.FromHex("#323232"),
                CornerRadius = 5,
                HasShadow = false,
                Padding = new Thickness(15, 10),
                Content = label
            };
        }

        public void Open(string message)
        {
            Message = message;
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }
    }
}
