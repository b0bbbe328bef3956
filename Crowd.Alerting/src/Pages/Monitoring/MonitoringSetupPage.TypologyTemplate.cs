/*
 * Builds the data template for the typology time choices. Each item is a white rounded frame
 * holding an uppercase label bound to Name. The frame turns blue while the item's IsSelected
 * binding matches, and passes taps to TypologyTime_Tapped. Colors and styles come from the page's
 * resources first, then from the application's.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Pages.Popup;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    public partial class MonitoringSetupPage : BaseContentPage
    {
        private FilterGenderPopupPage filterGenderPopupPage;
        private RangeAgePopupPage rangeAgePopupPage;
        private PermissionsPopupPage permissionsPopupPage;

        private DataTemplate CreateTypologyTimeItemTemplate()
        {
            // The factory runs once per item, so every item gets its own recognizer, trigger and
            // views; sharing one instance across items would try to attach it to several parents.
            return new DataTemplate(() =>
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += TypologyTime_Tapped;

                var selectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // When IsSelected stops matching, the trigger drops this setter and the frame goes
                // back to its white BackgroundColor.
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetStaticResource("ONESAFE_BLUE")
                });

                var nameLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)GetStaticResource("Button_White_Bold"),
                    TextTransform = TextTransform.Uppercase
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var frame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10),
                    Padding = new Thickness(12),
                    HasShadow = false,
                    CornerRadius = 15f,
                    BackgroundColor = Color.White
                };
                frame.GestureRecognizers.Add(tapGestureRecognizer);
                frame.Triggers.Add(selectedTrigger);
                frame.Content = nameLabel;

                return frame;
            });
        }

        private object GetStaticResource(string key)
        {
            // A key found in the page's own dictionary wins over the application-wide one.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // If the key is in neither dictionary, this indexer throws rather than returning null.
            return Application.Current.Resources[key];
        }
    }
}
