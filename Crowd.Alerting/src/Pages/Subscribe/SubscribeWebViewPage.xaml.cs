/*
 * Shows a subscription checkout page in a modal web view and reports its progress as Facebook
 * trace events. The constructor builds the page URL from the session ID and stores price and
 * currency on the view model. It then logs a checkout start, plus a trial start when trial is
 * true. When the web view reaches a completion URL, the page closes itself and logs a purchase
 * with the same price and currency.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Subscribe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscribeWebViewPage : BaseContentPage
    {
        SubscribeWebViewViewModel ViewModel;

        public SubscribeWebViewPage(string sessionID, decimal? price, string currency,bool trial = false)
        {
            InitializeComponent();

            // The path "stripe/subscription/{sessionID}" is passed as the format argument to
            // Constants.NewRestUrl.
            BindingContext = ViewModel = new SubscribeWebViewViewModel()
            {
                UrlToView = string.Format($"{Constants.NewRestUrl}", $"stripe/subscription/{sessionID}")
            };

            ViewModel.Price = price;
            ViewModel.Currency = currency;

            // A null price leaves the "value" entry null.
            Dictionary<string, string> data = new Dictionary<string, string> {
            { "value", ViewModel.Price?.ToString() },
            { "currency", ViewModel.Currency }
            };
            FacebookUtility.TraceFacebookPage(App.FacebookTrace.INITIATECHECKOUT, data, 0);
            if (trial)
            {
                Dictionary<string, string> data1 = new Dictionary<string, string> {
            {"value", ViewModel.Price?.ToString() },
            { "currency", ViewModel.Currency }
             };
                FacebookUtility.TraceFacebookPage(App.FacebookTrace.STARTTRIAL, data1, 0); 

            }
        }

        void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Lowercasing makes the completion check case-insensitive, so
            // ".../Stripe/Subscription/Complete" also matches.
            var url = e.Url.ToLower();
            if (url.Contains("stripe/subscription/complete"))
            {
                Navigation.PopModalAsync();
                Dictionary<string, string> data = new Dictionary<string, string> {
            { "value", ViewModel.Price?.ToString() },
            { "currency", ViewModel.Currency }
            };
                FacebookUtility.TraceFacebookPage(App.FacebookTrace.PURCHASED, data, 0);
            }
        }
    }
}
