/*
 * Hides the page's loader and message box, then sends users who are not subscribed on to the
 * subscription page.
 */
using System;
using System.Threading.Tasks;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Cyberbullying
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartCyberbullyingPage : BaseContentPage
    {
        #region Constructors

        public StartCyberbullyingPage() : base()
        {
            InitializeComponent();

            LoaderView.IsVisible = false;
            MessageBoxContentView.IsVisible = false;

            // The task is not awaited, so the constructor returns before the check runs; the push
            // is marshalled to the main thread because navigation must happen on the UI thread.
            Task.Factory.StartNew(async () =>
            {
                if (!SettingsService.IsSubscribed)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new CyberbullyingSubscribePage());
                    }
                  );
                }
            }
             );
        }
        #endregion
    }
}
