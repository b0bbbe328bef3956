/*
 * Builds the item template for a set of selectable letter tiles on the monitoring setup page. Each
 * tile is a white rounded frame holding an uppercase letter label, bound to an item's Letter and
 * IsSelected properties. Data triggers switch the frame colour and label style while IsSelected
 * matches, and a tap on any tile goes to Letter_Tapped.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    public partial class MonitoringSetupPage : BaseContentPage
    {
        public MonitoringSetupPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateLetterTemplate()
        {
            // The factory runs once per item, so each tile gets its own frame, gesture recognizer
            // and triggers.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(10),
                    Padding = new Thickness(5),
                    HasShadow = false,
                    CornerRadius = 5f,
                    BackgroundColor = Color.White
                };

                var tapGesture = new TapGestureRecognizer();
                // Every tile shares this one handler.
                tapGesture.Tapped += Letter_Tapped;
                frame.GestureRecognizers.Add(tapGesture);

                var frameSelectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                // The resource is looked up once, when the tile is built, not each time the
                // trigger fires.
                frameSelectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = FindResource("PELVATIX_BLUEGREEN")
                });
                frame.Triggers.Add(frameSelectedTrigger);

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("Letter_Text_UnSelected"),
                    TextTransform = TextTransform.Uppercase
                };
                // TextTransform only changes the display, so a bound "a" shows as "A" while the
                // item keeps "a".
                label.SetBinding(Label.TextProperty, new Binding("Letter"));

                var labelSelectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                labelSelectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.StyleProperty,
                    Value = FindResource("Letter_Text_Selected")
                });
                label.Triggers.Add(labelSelectedTrigger);

                frame.Content = label;
                return frame;
            });
        }

        private object FindResource(string key)
        {
            // Page resources are checked before application resources, so a page key hides an
            // application key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Returns null when neither dictionary has the key or there is no current application.
            return null;
        }
    }
}
