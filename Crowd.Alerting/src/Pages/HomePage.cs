/*
 * Builds the home page: a toolbar with a fixed title and no back command, then a scroll view
 * holding a container stack and a vertical stack with side margins. CreateHome fills that stack
 * with the telephone number label. Settings are read once during construction.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using static Crowd.Alerting.Helpers.Settings;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public class HomePage : BasePage<HomePageViewModel>
    {
        public HomePage()
        {
            ShowToolbar("1SAFE", false, false, null);
            var scroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.Fill
            };
            MainContentView.Content = scroll;
            var container = new StackLayout();
            scroll.Content = container;

            var layout =
                new StackLayout
                {
                    Margin = new Thickness(20, 0, 20, 0),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                };
            container.Children.Add(layout);
            CreateHome(layout);
        }

        /// <summary>
        /// Wraps one label in its own stack before adding it to the page. For a TelephoneNumber of
        /// "123" the label reads "N.123"; a null number still yields "N.", since string
        /// concatenation treats null as empty.
        /// </summary>
        private void CreateHome(StackLayout layout)
        {
            var layoutTelephoneNumber =
                new StackLayout();
            var labelTelephoneNumber =
                new Label() { Style = AppStyles.Label_White_MEDIUM_Center_Normal, Text = "N." + Settings.TelephoneNumber };
            layoutTelephoneNumber.Children.Add(labelTelephoneNumber);
            layout.Children.Add(layoutTelephoneNumber);
        }

        /// <summary>
        /// Only calls the base method, so the label keeps the number read at construction.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
