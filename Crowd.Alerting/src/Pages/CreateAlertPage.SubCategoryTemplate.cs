/*
 * Builds the template for sub-category items: a margined stack holding a rounded card whose button
 * forwards taps to the page. The card turns from gray to the highlight color while the bound
 * item's IsSelected is true.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class CreateAlertPage : BaseContentPage
    {
        private DataTemplate CreateSubCategoryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // This setter applies only while the trigger matches, and the gray background
                // returns once it stops matching.
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetStaticResource("PELVATIX_BLUE")
                });

                var subCategoryButton = new Button
                {
                    BackgroundColor = Color.Transparent
                };
                // Style and text come from each bound item.
                subCategoryButton.SetBinding(VisualElement.StyleProperty, new Binding("BtnStyle"));
                subCategoryButton.SetBinding(Button.TextProperty, new Binding("ViewCategoryDescription"));
                subCategoryButton.Clicked += SelectSubCategory_Tapped;

                var frame = new Frame
                {
                    CornerRadius = 10f,
                    Padding = new Thickness(5),
                    HasShadow = false,
                    BackgroundColor = (Color)GetStaticResource("LIGHT_GRAY"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = subCategoryButton
                };
                frame.Triggers.Add(selectedTrigger);

                var layout = new StackLayout
                {
                    Margin = new Thickness(5, 10, 5, 10)
                };
                // A relative basis of 0.5 asks a containing FlexLayout for half its main-axis size
                // per item.
                FlexLayout.SetBasis(layout, new FlexBasis(0.5f, true));
                layout.Children.Add(frame);

                return layout;
            });
        }

        private object GetStaticResource(string key)
        {
            // Page resources win over application resources for the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // The indexer throws if the key is found in neither dictionary.
            return Application.Current.Resources[key];
        }
    }
}
