/*
 * Builds, in code, the row template for the list of followed users on the SafeNet links page. Each
 * row is a ViewCell holding a one-row, four-column grid (name and phone, an approve button, a
 * round status dot, a delete icon) followed by a thin separator line. Its controls bind to
 * properties of the row's item, and taps go to the page's FollowerItem_Tapped and
 * DeleteFollowed_Tapped handlers. Styles, colors and the text converter come from
 * GetStaticResource, which checks page resources before application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Converter;
using Crowd.Alerting.Controls;
using Newtonsoft.Json;
using HtmlLabel.Plugin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using FFImageLoading.Forms;
using PanCardView;
using Plugin.StoreReview;
using Plugin.SimpleAudioPlayer;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using Plugin.Battery.Abstractions;
using Plugin.Battery;
using Plugin.Connectivity;
using Xamarin.Forms.Maps;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.Geolocator;
using System.Xml.Serialization;
using Plugin.InAppBilling;
using Plugin.Settings;
using SkiaSharp;

using Newtonsoft.Json.Linq;

namespace Crowd.Alerting.Pages
{
    public partial class SafeNetLinksPage : BaseContentPage
    {
        private DataTemplate CreateFollowedUserTemplate()
        {
            // The lambda runs once for each cell the list creates, so every row gets its own
            // controls and its own handler subscriptions.
            return new DataTemplate(() =>
            {
                var grid = new Grid { Margin = new Thickness(5) };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The star weights 50, 34, 8 and 8 add up to 100, so they act as percentages; on a
                // 300-unit-wide grid the columns get 150, 102, 24 and 24 units.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(34, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

                var userStack = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(userStack, 0);
                Grid.SetColumn(userStack, 0);

                var usernameLabel = new Label
                {
                    Style = (Style)GetStaticResource("Medium_Description_DarkGray"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                usernameLabel.SetBinding(Label.TextProperty, "UserFollowedUsername");
                userStack.Children.Add(usernameLabel);

                var phoneLabel = new Label
                {
                    Style = (Style)GetStaticResource("Description_DarkGray"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                phoneLabel.SetBinding(Label.TextProperty, "UserFollowedPhone");
                userStack.Children.Add(phoneLabel);
                grid.Children.Add(userStack);

                var approveButton = new OSIconButton
                {
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5)
                };
                // The path "." hands the whole item to the "keyToTString" converter with
                // "SafenetLinks_btnAPPROVE" as its parameter, so the caption comes from that
                // converter rather than from an item property.
                approveButton.SetBinding(OSIconButton.TextButtonProperty,
                    new Binding(".", converter: (IValueConverter)GetStaticResource("keyToTString"), converterParameter: "SafenetLinks_btnAPPROVE"));
                Grid.SetRow(approveButton, 0);
                // The button shows only for items whose ToApprove value is true, so rows without
                // it leave column 1 empty.
                approveButton.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "ToApprove");
                Grid.SetColumn(approveButton, 1);
                // Every row subscribes the same page handler, so the handler cannot tell rows
                // apart by the subscription alone.
                approveButton.OnButtonClicked += FollowerItem_Tapped;
                approveButton.BackColor = (Color)GetStaticResource("ONESAFE_BLUE");
                grid.Children.Add(approveButton);

                var statusStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(statusStack, 0);
                Grid.SetColumn(statusStack, 2);

                // A 20 by 20 frame with corner radius 10 and no padding renders as a filled circle
                // whose color is bound to the item's ApprovedColor.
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
                statusFrame.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, "ApprovedColor");
                statusStack.Children.Add(statusFrame);
                grid.Children.Add(statusStack);

                var deleteStack = new StackLayout();
                Grid.SetRow(deleteStack, 0);
                Grid.SetColumn(deleteStack, 3);

                // The recognizer is attached to the stack rather than the image, so a tap anywhere
                // in column 3 counts, not just a tap on the icon.
                var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                deleteTap.Tapped += DeleteFollowed_Tapped;
                deleteStack.GestureRecognizers.Add(deleteTap);

                var deleteImage = new Image
                {
                    Source = "elimina",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The image's ClassId carries the item's codCinema value, which is a per-row value
                // stored on the control itself.
                deleteImage.SetBinding(Element.ClassIdProperty, "codCinema");
                deleteStack.Children.Add(deleteImage);
                grid.Children.Add(deleteStack);

                var cellLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                cellLayout.Children.Add(grid);

                // A one-unit-high gray line under each grid separates consecutive rows.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = (Color)GetStaticResource("LIGHT_GRAY"),
                    Margin = new Thickness(0, 5, 0, 5)
                };
                cellLayout.Children.Add(separator);

                return new ViewCell { View = cellLayout };
            });
        }

        /// <summary>
        /// Looks up the key in the page's own Resources first. If it is missing there, the
        /// application's dictionary is used, and that indexer throws when the key is absent.
        /// Callers cast the result to Style, Color or IValueConverter, so a resource of the wrong
        /// type fails at template creation time.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Xamarin.Forms.Application.Current.Resources[key];
        }
    }
}
