using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Base content page of the app's pages: the main base page plus a hook that loads the
    /// page's controls when it first appears.
    /// </summary>
    public class BaseContentPage : MainBaseContentPage
    {
        bool controlLoaded;

        public BaseContentPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!controlLoaded)
            {
                controlLoaded = true;
                LoadControl();
            }
        }

        /// <summary>
        /// Loads the page's controls; called once, the first time the page appears.
        /// </summary>
        protected virtual void LoadControl()
        {
        }
    }
}
