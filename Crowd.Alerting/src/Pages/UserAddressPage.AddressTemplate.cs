/*
 * Builds the row template for the address list: a two-column grid with a marker icon and an
 * address label, plus a full-width separator row underneath. Label text comes from each item's
 * Address, separator visibility from its IsLast through a converter found by key, and a tap
 * anywhere on the row goes to SelectAddress_Tapped.
 */
using Xamarin.Forms;
using Crowd.Alerting.Controls;

namespace Crowd.Alerting.Pages
{
    public partial class UserAddressPage : BaseContentPage
    {
        private object LoadAddressItemTemplate()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Star widths 8 and 92 split the row by proportion, so on a 400-unit-wide row the icon
            // column gets 32 and the label 368.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(92, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The recognizer sits on the grid itself, so taps on the icon, the label or the gaps
            // all reach the same handler.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += SelectAddress_Tapped;
            grid.GestureRecognizers.Add(tapGesture);

            var markerIcon = new IconSVG();
            markerIcon.SetValue(Grid.RowProperty, 0);
            markerIcon.SetValue(Grid.ColumnProperty, 0);
            markerIcon.SetValue(IconSVG.ResourceIdProperty, "marker.svg");
            markerIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            markerIcon.SetValue(IconSVG.ColorSVGProperty, Color.SlateGray);
            grid.Children.Add(markerIcon);

            var addressLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(addressLabel, 0);
            Grid.SetColumn(addressLabel, 1);
            // Binding paths resolve against each row's BindingContext, so every item needs Address
            // and IsLast properties.
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
            grid.Children.Add(addressLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(0, 5),
                HeightRequest = 1,
                BackgroundColor = Color.SlateGray
            };
            Grid.SetRow(separator, 1);
            // Spanning both columns lets the line run under the icon as well as the label.
            Grid.SetColumnSpan(separator, 2);
            // The converter is looked up now, when the template is built, so the resource must
            // already be registered; if the key is found nowhere, the binding gets no converter.
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLast", converter: FindConverter("VisibleConverter"), converterParameter: "True"));
            grid.Children.Add(separator);

            return grid;
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources are checked first, so a page-level entry overrides one with the same
            // key at app level. An entry that exists but is not an IValueConverter returns null
            // here without falling through to the app resources.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
