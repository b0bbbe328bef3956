/*
 * Builds the list-row template for this page in code: each row shows a name and phone, a round
 * status dot and a delete icon, with a thin separator line underneath. GetResource supplies the
 * styles and colors, looking in the page's own resources first and then in the application's. Each
 * row binds to the item properties UserHeadUsername, UserHeadPhone, ApprovedColor and codCinema.
 * Taps on the delete area go to DeleteFollower_Tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
	public partial class SafeNetLinksPage : BaseContentPage
	{
        private object GetResource(string key)
        {
            // A page-level entry wins over an application entry with the same key; the application
            // dictionary is the last place looked.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateLinkItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // controls and its own tap recognizer.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(5) };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                // Star widths 84:8:8 split the row proportionally, so on a 300-unit-wide grid the
                // columns are 252, 24 and 24.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(84, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

                var infoLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                Grid.SetRow(infoLayout, 0);
                Grid.SetColumn(infoLayout, 0);

                var userNameLabel = new Label
                {
                    Style = (Style)GetResource("Medium_Description_DarkGray"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Binding paths resolve against the list item that the ViewCell gets as its
                // binding context, which every child view inherits.
                userNameLabel.SetBinding(Label.TextProperty, "UserHeadUsername");
                infoLayout.Children.Add(userNameLabel);

                var phoneLabel = new Label
                {
                    Style = (Style)GetResource("Description_DarkGray"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                phoneLabel.SetBinding(Label.TextProperty, "UserHeadPhone");
                infoLayout.Children.Add(phoneLabel);
                grid.Children.Add(infoLayout);

                var statusLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(statusLayout, 0);
                Grid.SetColumn(statusLayout, 1);

                // A 20 by 20 frame with corner radius 10 draws as a circle, and zero padding keeps
                // it at that size.
                var statusFrame = new Frame
                {
                    CornerRadius = 10,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(0),
                    WidthRequest = 20,
                    HeightRequest = 20
                };
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "ApprovedColor");
                statusLayout.Children.Add(statusFrame);
                grid.Children.Add(statusLayout);

                var deleteLayout = new StackLayout();
                Grid.SetRow(deleteLayout, 0);
                Grid.SetColumn(deleteLayout, 2);

                // The recognizer is attached to the whole third-column layout, not just the image,
                // so a tap anywhere in that cell raises Tapped.
                var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                deleteTap.Tapped += DeleteFollower_Tapped;
                deleteLayout.GestureRecognizers.Add(deleteTap);

                var deleteImage = new Image
                {
                    Source = "elimina",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                deleteImage.SetBinding(Element.ClassIdProperty, "codCinema");
                deleteLayout.Children.Add(deleteImage);
                grid.Children.Add(deleteLayout);

                var rowLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                rowLayout.Children.Add(grid);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = (Color)GetResource("LIGHT_GRAY"),
                    Margin = new Thickness(0, 5, 0, 5)
                };
                rowLayout.Children.Add(separator);

                // The separator sits inside each cell, so it appears under every row, including
                // the last.
                return new ViewCell { View = rowLayout };
            });
        }
    }
}
