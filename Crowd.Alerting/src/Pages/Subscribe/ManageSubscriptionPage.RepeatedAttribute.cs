using Crowd.Alerting.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace Crowd.Alerting.Pages.Subscribe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageSubscriptionPage : BaseContentPage
    {
        
    }
}
