/*
 * A content page that shows one fixed "Hello ContentPage" label inside a stack layout.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public class TestPage : ContentPage
    {
        public TestPage()
        {
            StackLayout stackLayout = new StackLayout();
            stackLayout.Children.Add(new Label { Text = "Hello ContentPage" });
            Content = stackLayout;
        }
    }
}
