/*
 * Builds the view shown for each category entry of the alert page: a full-width stack layout
 * holding a centered grid, with an image stacked above a bold gray label. Tapping the grid calls
 * the owning page's OnItemClick, so root must be set before LoadDataTemplate runs. The image
 * source and the label text are bound to the item's properties through converters found by key,
 * looking first in the page's resources and then in the application's.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class CreateAlertPage : BaseContentPage
    {
        private sealed partial class CategoryItemTemplate
        {
            /// <summary>
            /// Owning page, used both as the tap handler target and as the first resource
            /// dictionary searched; it must be non-null when LoadDataTemplate runs, since the tap
            /// subscription dereferences it.
            /// </summary>
            internal CreateAlertPage root;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5)
                };
                // Two auto-height rows and one auto-width column, so the grid sizes to its
                // content: the image goes in row 0 and the label in row 1.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += root.OnItemClick;
                grid.GestureRecognizers.Add(tapGesture);

                var categoryImage = new Image
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = PlatformImageSize(),
                    HeightRequest = PlatformImageSize()
                };
                Grid.SetRow(categoryImage, 0);
                Grid.SetColumn(categoryImage, 0);
                // If the key is in neither dictionary, or its value is not an IValueConverter, the
                // as cast yields null and the binding runs without a converter.
                categoryImage.SetBinding(Image.SourceProperty, new Binding("PinImage64String_ImageCategory",
                    converter: FindResource("base64ToImageConverter") as IValueConverter));
                grid.Children.Add(categoryImage);

                var descriptionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Gray,
                    FontSize = 12,
                    Margin = new Thickness(0, 0, 0, 10),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetRow(descriptionLabel, 1);
                Grid.SetColumn(descriptionLabel, 0);
                descriptionLabel.SetBinding(Label.FormattedTextProperty, new Binding("ViewCategoryDescription",
                    converter: FindResource("keyToTFormattedString") as IValueConverter));
                grid.Children.Add(descriptionLabel);

                layout.Children.Add(grid);
                return layout;
            }

            /// <summary>
            /// The same value feeds both width and height, so the image is square: 60 on iOS, 55 on
            /// Android, 0 elsewhere.
            /// </summary>
            private static double PlatformImageSize()
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return 60;
                    case Device.Android:
                        return 55;
                    default:
                        return 0;
                }
            }

            private object FindResource(string key)
            {
                object value;
                // A page resource wins over an application resource with the same key; a null root
                // or missing dictionary skips that lookup, and null is returned when neither has
                // the key.
                if (root?.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }

        private sealed partial class SecondaryItemTemplate
        {
            internal object[] parentValues;

            internal CreateAlertPage root;

            public SecondaryItemTemplate()
            {
            }
        }
    }
}
