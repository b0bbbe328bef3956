/*
 * Builds a reward-level row in code: a title on the left and, on the right, either a progress bar
 * with point labels or a redeem button, all bound to properties of the inherited binding context.
 * Styles, colours and converters come from GetStaticResource, which checks the page's resources
 * before the application's. CreateRewardLevelView returns the finished grid; the caller places it
 * and supplies the binding context.
 */
using Crowd.Alerting.Controls;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Crowd.Alerting.Pages
{
    public partial class ProfilePage : BaseContentPage
    {
        private object GetStaticResource(string key)
        {
            // The page dictionary is checked first so a page-level key overrides an
            // application-level key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary's indexer is used with no presence check, so a key
            // missing from both dictionaries fails here rather than returning null.
            return Application.Current.Resources[key];
        }

        private View CreateRewardLevelView()
        {
            var grid = new Grid { Margin = new Thickness(0, 20, 0, 0) };
            // Star widths of 40 and 60 split the row 40%/60% between the title and the right-hand
            // content.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

            var titleLabel = new Label
            {
                Style = (Style)GetStaticResource("Medium_Description_Blue"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            Grid.SetColumn(titleLabel, 0);
            grid.Children.Add(titleLabel);

            var pointsLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            // The points layout and the redeem layout both go in column 1, so their two visibility
            // bindings on CanBeBuyed decide which of them shows in that cell.
            Grid.SetColumn(pointsLayout, 1);
            pointsLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CanBeBuyed", converter: (IValueConverter)GetStaticResource("VisibleConverter"), converterParameter: "True"));

            var progressGrid = new Grid { ColumnSpacing = 0 };
            var progressColumn = new ColumnDefinition();
            // The two column widths come from PercentagePoint and DiffPercentagePoint; with star
            // lengths of 30 and 70, for example, the first column takes 30% of the bar.
            progressColumn.SetBinding(ColumnDefinition.WidthProperty, "PercentagePoint");
            progressGrid.ColumnDefinitions.Add(progressColumn);
            var remainingColumn = new ColumnDefinition();
            remainingColumn.SetBinding(ColumnDefinition.WidthProperty, "DiffPercentagePoint");
            progressGrid.ColumnDefinitions.Add(remainingColumn);

            var progressLine = new BoxView
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)GetStaticResource("PELVATIX_BLUE")
            };
            Grid.SetRow(progressLine, 0);
            Grid.SetColumn(progressLine, 0);
            // The blue line spans both columns, but the gray line added later in column 1 draws
            // over it, so blue shows only across the progress column.
            Grid.SetColumnSpan(progressLine, 2);
            progressGrid.Children.Add(progressLine);

            var remainingLine = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Color = (Color)GetStaticResource("DARK_GRAY")
            };
            Grid.SetRow(remainingLine, 0);
            Grid.SetColumn(remainingLine, 1);
            progressGrid.Children.Add(remainingLine);

            // The 10x10 frame with a corner radius of 5 is a circle; Start alignment in column 1
            // places it on the boundary between progress and remainder.
            var progressMarker = new Frame
            {
                HeightRequest = 10,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 5f,
                WidthRequest = 10,
                HasShadow = false,
                BackgroundColor = (Color)GetStaticResource("PELVATIX_BLUE")
            };
            Grid.SetRow(progressMarker, 0);
            Grid.SetColumn(progressMarker, 1);
            progressGrid.Children.Add(progressMarker);

            pointsLayout.Children.Add(progressGrid);

            var pointsGrid = new Grid();

            var zeroLabel = new Label
            {
                Style = (Style)GetStaticResource("Medium_Description_DarkGray"),
                Text = "0"
            };
            // Both point labels share cell 0,0: "0" sits at the start and the bound Points value
            // is end-aligned, so they label the two ends of the bar.
            Grid.SetColumn(zeroLabel, 0);
            Grid.SetRow(zeroLabel, 0);
            pointsGrid.Children.Add(zeroLabel);

            var pointsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)GetStaticResource("Medium_Description_DarkGray")
            };
            pointsLabel.SetBinding(Label.TextProperty, "Points");
            Grid.SetColumn(pointsLabel, 0);
            Grid.SetRow(pointsLabel, 0);
            pointsGrid.Children.Add(pointsLabel);

            pointsLayout.Children.Add(pointsGrid);
            grid.Children.Add(pointsLayout);

            var redeemLayout = new StackLayout { Spacing = 0 };
            Grid.SetColumn(redeemLayout, 1);
            redeemLayout.SetBinding(VisualElement.IsVisibleProperty, "CanBeBuyed");

            var redeemButton = new OSIconButton();
            // Binding to "." passes the whole context to the keyToTString converter, which gets
            // the button's text key as its parameter.
            redeemButton.SetBinding(OSIconButton.TextButtonProperty,
                new Binding(".", converter: (IValueConverter)GetStaticResource("keyToTString"), converterParameter: "PROFILE_GAMING_BTN_Reedem"));
            redeemButton.OnButtonClicked += BtnGamingReedem_Clicked;
            redeemButton.HeightRequest = 50;
            // Horizontal padding of 30 is set through Layout.PaddingProperty with SetValue.
            redeemButton.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(30, 0, 30, 0));
            redeemButton.VerticalOptions = LayoutOptions.Center;
            redeemButton.HorizontalOptions = LayoutOptions.Center;
            redeemButton.BackColor = (Color)GetStaticResource("PELVATIX_BLUE");
            redeemLayout.Children.Add(redeemButton);

            grid.Children.Add(redeemLayout);
            return grid;
        }
    }
}
