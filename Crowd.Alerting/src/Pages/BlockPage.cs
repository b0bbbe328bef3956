/*
 * Shows one centered, localized message on a transparent full-screen grid and then raises the same
 * text as an error through ShowError. It runs once from the constructor, using the BasePage layout
 * with a SplashViewModel.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Crowd.Alerting.Pages
{
    public class BlockPage : BasePage<SplashViewModel>
    {
        /// <summary>
        /// The constructor code creates this label before it runs. CreateElements styles it and
        /// places it in the layout, and FirstRun later fills in its text.
        /// </summary>
        Label lblBlock = new Label();
        public BlockPage()
        {
            this.MainContentView.VerticalOptions = LayoutOptions.FillAndExpand;
            this.MainContentView.HorizontalOptions = LayoutOptions.FillAndExpand;

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15, 0, 15, 15)
            };

            MainContentView.Content = content;

            var mainGrid = new Grid
            {
                Padding = 0,
                BackgroundColor = Services.Constants.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                                {
                                    new RowDefinition { Height = GridLength.Star }
                                },
                ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                }
            };

            // The grid has a single star row and column, so its one cell fills the padded content
            // area and the stack inside centers itself there.
            mainGrid.Children.Add(CreateElements(), 0, 0);

            content.Children.Add(mainGrid);

            // FirstRun is called only after the label is in the view tree, so the text it sets
            // shows up in the built layout.
            FirstRun();
        }

        private StackLayout CreateElements()
        {
            var mainStackLayout = new StackLayout
            {
                BackgroundColor = Services.Constants.Transparent,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            lblBlock.Style = AppStyles.Label_White_BIG_Center;

            mainStackLayout.Children.Add(lblBlock);

            return mainStackLayout;
        }

        private async void FirstRun()
        {
            lblBlock.FormattedText = Language.GetFormattedStringByKey("MEX_BlockUser");
            // The same MEX_BlockUser key feeds both the label's formatted text and the
            // plain-string error.
            ShowError(Language.GetStringByKey("MEX_BlockUser"));
        }
    }
}
