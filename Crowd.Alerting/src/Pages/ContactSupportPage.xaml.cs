/*
 * Page that binds a plain BaseViewModel, opens the device's mail handler addressed to a support
 * address on one button, and pops itself off the navigation stack on another.
 */
using System;
using Crowd.Alerting.ViewModels;
using Crowd.Alerting.Services;
using Crowd.Alerting.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Crowd.Alerting.Controls;

namespace Crowd.Alerting.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactSupportPage : BaseContentPage
    {
        BaseViewModel ViewModel;

        public ContactSupportPage()
        {
            InitializeComponent();

            // One instance serves both the XAML bindings and the code-behind field.
            BindingContext = ViewModel = new BaseViewModel();
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            string number = "support@helpdesk.example";
            // The mailto scheme lets the platform choose the mail app.
            Device.OpenUri(new Uri("mailto:" + number));
        }

        void Back_Button(object sender, EventArgs e)
        {
            // Returns to whichever page pushed this one.
            Navigation.PopAsync();
        }
    }
}
