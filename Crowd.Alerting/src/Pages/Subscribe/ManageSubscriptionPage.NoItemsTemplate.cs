/*
 * Builds the view shown when the subscription list is empty: a centred, styled label in a stack
 * layout, whose text is produced by a converter with a fixed key. Converter and style are looked
 * up on the page first, then on the application.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages.Subscribe
{
    public partial class ManageSubscriptionPage : BaseContentPage
    {
        private DataTemplate CreateNoItemsTemplate()
        {
            // The factory runs each time the template is inflated, so resources are resolved anew
            // for every created view.
            return new DataTemplate(() =>
            {
                var noItemsLabel = new Label();
                // Path "." binds the label to the whole binding context.
                noItemsLabel.SetBinding(Label.TextProperty, new Binding(".",
                    converter: (IValueConverter)FindStaticResource("keyToTString"),
                    converterParameter: "MANAGE_SUBSCRIPTION_NOITEMS"));
                noItemsLabel.HorizontalTextAlignment = TextAlignment.Center;
                noItemsLabel.VerticalTextAlignment = TextAlignment.Center;
                noItemsLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                noItemsLabel.Style = (Style)FindStaticResource("MinSubTitle_Blue_Blod");
                noItemsLabel.Margin = new Thickness(0, 10, 0, 0);

                var layout = new StackLayout();
                layout.Children.Add(noItemsLabel);
                return layout;
            });
        }

        private object FindStaticResource(string key)
        {
            // A page-level entry overrides an application entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // Null lets the callers' casts yield null instead of throwing.
            return null;
        }
    }
}
