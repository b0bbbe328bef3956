using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// Main base content page.
    /// </summary>
    public class MainBaseContentPage : ContentPage
    {
        /// <summary>
        /// Gets or sets the color of the bar text.
        /// </summary>
        /// <value>The color of the bar text.</value>
        public Color BarTextColor { get; set; }

        /// <summary>
        /// Gets or sets the color of the bar background.
        /// </summary>
        /// <value>The color of the bar background.</value>
        public Color BarBackgroundColor { get; set; }

        public MainBaseContentPage()
        {
        }

        ~MainBaseContentPage()
        {
        }

        /// <summary>
        /// Initialize the event handlers for this content page instance.
        /// </summary>
        protected virtual void Initialize()
        {
            
        }
       
        protected override void OnAppearing()
        {
            // The colours go on the parent navigation page, which every page in its stack shares,
            // so each page sets its own again when it appears. Any other parent leaves them
            // unchanged.
            if (Parent is NavigationPage nav)
            {
                nav.BarBackgroundColor = BarBackgroundColor;
                nav.BarTextColor = BarTextColor;
            }
            // An empty title hides the caption on the back button shown by pages pushed over this
            // one.
            NavigationPage.SetBackButtonTitle(this, "");
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        /// <param name="nav">Nav.</param>
        public void ApplyTheme (NavigationPage nav)
        {
            nav.BarBackgroundColor = BarBackgroundColor;
            nav.BarTextColor = BarTextColor;
        }

        /// <summary>
        /// Adds the done button.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="page">Page.</param>
        public void AddDoneButton(string text = "Done", ContentPage page = null)
        {
            
            var btn = new ToolbarItem { Text = text };
            btn.Clicked += async (sender, e) =>
            {
                // This uses this page's navigation even when the button sits on another page, and
                // pops the topmost modal.
                await Navigation.PopModalAsync();
            };
            // With no page given, the button goes on this page. Each call adds another button.
            page = page ?? this;
            page.ToolbarItems.Add(btn);
        }

        /// <summary>
        /// Track the specified page with the specified metadata.
        /// </summary>
        /// <param name="metadata">Metadata.</param>
        protected virtual void TrackPage(System.Collections.Generic.Dictionary<string, string> metadata)
        {
            var name = GetType().Name;
        }
    }
}
