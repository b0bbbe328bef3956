/*
 * Builds the tappable letter tiles used as item templates on this page. Each template property
 * wraps CreateLetterView with its own tap handler, and each tile is a centered, rounded frame
 * holding a label that shows the bound item in uppercase. Colors and styles come from
 * FindStaticResource, which looks in the page's resources before the application's.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Battery;
using Crowd.Alerting.Pages.Monitoring;

namespace Crowd.Alerting.Pages.Monitoring
{
    public partial class MonitoringFunctionPage : BaseContentPage
    {
        public DataTemplate LiveLetterTemplate
        {
            // Each get returns a new template, and its factory builds one tile per item.
            get { return new DataTemplate(() => CreateLetterView(ConfirmedLiveAndLetter)); }
        }

        public DataTemplate LetterEndTemplate
        {
            get { return new DataTemplate(() => CreateLetterView(BtnConfirmLetterEnd_Clicked)); }
        }

        private View CreateLetterView(EventHandler tapped)
        {
            // If "PELVATIX_BLUE" is not found, casting the resulting null to the Color value type
            // throws when the tile is built.
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                Padding = new Thickness(5),
                HasShadow = false,
                CornerRadius = 5f,
                BackgroundColor = (Color)FindStaticResource("PELVATIX_BLUE")
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The path "." binds the whole item rather than one of its properties.
            label.SetBinding(Label.TextProperty, ".");
            // A missing key gives null, which casts to Style and leaves the label unstyled.
            label.Style = (Style)FindStaticResource("Letter_Text_Check");
            label.TextTransform = TextTransform.Uppercase;

            frame.Content = label;
            return frame;
        }

        private object FindStaticResource(string key)
        {
            object value;
            // Page resources are checked first, so a page key overrides an application key of the
            // same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
