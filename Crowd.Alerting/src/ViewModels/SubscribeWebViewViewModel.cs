/*
 * Holds the URL, an optional price and a currency for a subscription web view screen. Each setter
 * passes its backing field by ref to the base class's SetPropertyChanged.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
    public class SubscribeWebViewViewModel: BaseViewModel
    {
        private string urlToView;
        public string UrlToView
        {
            get => urlToView;
            set => SetPropertyChanged(ref urlToView, value);
        }

        private decimal? price;
        public decimal? Price
        {
            get => price;
            set => SetPropertyChanged(ref price, value);
        }

        private string currency;
        public string Currency
        {
            get => currency;
            set => SetPropertyChanged(ref currency, value);
        }
    }
}
