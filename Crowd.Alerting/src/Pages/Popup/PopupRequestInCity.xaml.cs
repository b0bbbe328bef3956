/*
 * Shows a message popup that binds to itself, so its markup can read MessagePopUp, and runs a
 * caller-supplied callback when the close button is pressed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class PopupRequestInCity : ContentView
    {
        #region Properties
        public string MessagePopUp { get; set; }

        public Action ActionClose { get; set; }
        #endregion
        public PopupRequestInCity(string message, Action actionClose)
        {
            InitializeComponent();
            // The message is set before BindingContext, because the property raises no change
            // notification and a later change would not reach the view.
            MessagePopUp = message;
            BindingContext = this;

            ActionClose = actionClose;            
        }

        private void BtnClose(object sender, EventArgs e)
        {
            // A null callback makes the close button do nothing.
            if (ActionClose != null)
                ActionClose();
        }
    }
}
