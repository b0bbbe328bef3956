/*
 * A compiled-XAML Xamarin.Forms page that keeps the URL given to its constructor and uses itself
 * as binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.UtilityView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkView : ContentPage
    {
        private string UrlOpen = "";
        public LinkView (string url)
		{
			InitializeComponent ();
            // Bindings declared in the XAML resolve against members of this page instance.
            this.BindingContext = this;
            this.UrlOpen = url;
        }
	}
}
