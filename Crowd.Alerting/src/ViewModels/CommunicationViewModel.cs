/*
 * Empty view model inheriting all BaseViewModel service and busy helpers.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
    public class CommunicationViewModel : BaseViewModel
    {
        public CommunicationViewModel()
        {

        }
    }
}
