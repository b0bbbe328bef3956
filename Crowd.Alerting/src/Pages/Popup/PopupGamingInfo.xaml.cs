/*
 * Shows a popup view with a formatted title, a description and two buttons, whose XAML binds to
 * this object's properties. The constructor stores the caller's values and then makes the view its
 * own binding context. Each click handler runs the matching button's configured action.
 */
using Crowd.Alerting.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupGamingInfo : ContentView
    {
        public FormattedString TitlePopUp { get; set; }

        public FormattedString DescPopUp { get; set; }

        public ButtonConfig BtnAccept { get; set; }

        public ButtonConfig BtnClose { get; set; }

        public PopupGamingInfo(FormattedString title, FormattedString desc, ButtonConfig btnAccept, ButtonConfig btnClose)
        {
            InitializeComponent();
            TitlePopUp = title;
            DescPopUp = desc;
            BtnAccept = btnAccept;
            BtnClose = btnClose;
            // Set after the assignments so the first binding pass already sees the supplied
            // values.
            BindingContext = this;
        }
        
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // If the config or its action is null, the click does nothing.
            BtnClose?.BtnAction?.Invoke();
        }

        private void BtnAccept_Clicked(object sender, EventArgs e)
        {
            BtnAccept?.BtnAction?.Invoke();
        }
    }
}
