/*
 * Loads the profile page's compiled XAML layout and binds its mainSL element to the page itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates mainSL; bindings inside it then
            // resolve against page properties.
            mainSL.BindingContext = this;
        }
    }
}
