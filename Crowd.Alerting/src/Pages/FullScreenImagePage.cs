/*
 * Builds a page that shows a selected image under its description, taking the title, back command,
 * description and image address from UserSession when the page is constructed. The content nests a
 * scroll view, a container stack and a padded vertical stack. That stack holds the description
 * label, a 20-unit spacer and the image, in that order. Values are read only once, so later
 * changes to UserSession do not reach an existing page.
 */
using System;
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using static Crowd.Alerting.Helpers.Settings;
using Crowd.Alerting.ViewModels;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public class FullScreenImagePage : BasePage<HomePageViewModel>
    {
        public FullScreenImagePage()
        {
            ShowToolbar(UserSession.ImageSelectedTitle,true, false, UserSession.ImageCommandBack);
            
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
                    Padding = new Thickness(15, 0, 15, 15),
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 10
                };
            container.Children.Add(layout);
        
            var labelBottomText1 =
                new Label() { Style = AppStyles.Label_Gray_BIG_Center, Text = UserSession.ImageSelectedDesc };
            layout.Children.Add(labelBottomText1);
            BoxView box =
                new BoxView { HeightRequest = 20 };
            layout.Children.Add(box);
            Image myImage = new Image();
            myImage.HorizontalOptions = LayoutOptions.FillAndExpand;
            myImage.VerticalOptions = LayoutOptions.FillAndExpand;
            // With no selected image the Image is still added but has no source, so only the
            // description shows. A non-null string must be an absolute URI, because new Uri throws
            // UriFormatException for relative or malformed text.
            if (UserSession.ImageSelected != null)
            {
                var mySelectedImage = UserSession.ImageSelected;
                myImage.Source = ImageSource.FromUri(new Uri(mySelectedImage));
            }
            layout.Children.Add(myImage);
        }
        
        /// <summary>
        /// Only defers to the base page and reloads nothing from UserSession on reappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
