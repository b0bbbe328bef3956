/*
 * Builds the visual row for one link in the page's list: a ViewCell whose grid shows the bound
 * item's Name and LengthView side by side, then a delete icon, then a thin separator line. Each
 * call creates a new, independent tree of views, so rows share no state. Displayed values arrive
 * only through bindings against the cell's BindingContext. Taps on the delete column go to
 * DeleteTypology_Tapped.
 */
using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class SafeNetLinksPage : BaseContentPage
    {
        private ViewCell CreateSafeNetLinkCell()
        {
            var cell = new ViewCell();

            var container = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var grid = new Grid
            {
                Padding = new Thickness(5.0)
            };
            // The only row is fixed at 40 units, so text that needs more height does not make the
            // row grow.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            // Star widths divide the width left after the 5-unit padding in a 60:32:8 ratio. For
            // example, a 400-unit cell leaves 390, giving columns of 234, 124.8 and 31.2 units.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

            var nameLayout = new StackLayout
            {
                Margin = new Thickness(20.0, 0.0, 0.0, 0.0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(nameLayout, 0);
            Grid.SetColumn(nameLayout, 0);

            var nameLabel = new Label
            {
                Margin = new Thickness(5.0, 0.0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The path is resolved against the cell's BindingContext, which is the list item.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLayout.Children.Add(nameLabel);
            grid.Children.Add(nameLayout);

            var lengthLayout = new StackLayout
            {
                Margin = new Thickness(20.0, 0.0, 0.0, 0.0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(lengthLayout, 0);
            Grid.SetColumn(lengthLayout, 1);

            var lengthLabel = new Label
            {
                Margin = new Thickness(5.0, 0.0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            lengthLabel.SetBinding(Label.TextProperty, "LengthView");
            lengthLayout.Children.Add(lengthLabel);
            grid.Children.Add(lengthLayout);

            var deleteLayout = new StackLayout();
            Grid.SetRow(deleteLayout, 0);
            Grid.SetColumn(deleteLayout, 2);

            // The recognizer sits on the layout rather than the image, so a single tap anywhere in
            // the third column triggers it.
            var deleteTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            deleteTap.Tapped += new EventHandler(DeleteTypology_Tapped);
            deleteLayout.GestureRecognizers.Add(deleteTap);

            var deleteImage = new Image
            {
                Source = "elimina",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Binding copies the item's codCinema value into the image's ClassId and keeps it
            // current when the item changes.
            deleteImage.SetBinding(Element.ClassIdProperty, "codCinema");
            deleteLayout.Children.Add(deleteImage);
            grid.Children.Add(deleteLayout);

            container.Children.Add(grid);

            // Added after the grid in the vertical stack, this 1-unit line is drawn beneath each
            // row's content, separated from the grid by the stack's default spacing.
            var separator = new BoxView
            {
                HeightRequest = 1.0,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = new Xamarin.Forms.Color(0.12156862765550613, 0.125490203499794, 0.12156862765550613, 1.0)
            };
            container.Children.Add(separator);

            // The stack becomes the cell's whole content; bindings take effect once a
            // BindingContext is assigned to the returned cell.
            cell.View = container;
            return cell;
        }
    }
}
