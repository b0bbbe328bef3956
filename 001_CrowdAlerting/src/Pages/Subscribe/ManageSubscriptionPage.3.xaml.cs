using Crowd.Alerting.APIService;
using Crowd.Alerting.ApiService;
using Crowd.Alerting.Converter;
using Crowd.Alerting.PageModel;
using Crowd.Alerting.Resources;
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
