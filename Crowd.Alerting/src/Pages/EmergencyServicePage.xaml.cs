/*
 * Collects a cyber-emergency request on a form page and submits it. The constructor creates a view
 * model holding an empty request and binds the form to that request, so typed values land on the
 * object the send handler reads. The send handler checks four required fields, shows a loader
 * while the view model sends, and closes the page only when sending reports success.
 */
using Crowd.Alerting.Controls;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using Plugin.Connectivity;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting.Pages
{
    public partial class EmergencyServicePage : BaseContentPage
    {
        EmergencyServiceViewModel viewModel;
        public EmergencyServicePage()
        {
            viewModel = new EmergencyServiceViewModel();
            viewModel.CyberRequest = new EmergencyCyberRequest();
            // Set before InitializeComponent so the XAML bindings resolve against this request
            // object.
            BindingContext = viewModel.CyberRequest;
            InitializeComponent();
            pickerRole.ItemsSource = new List<string>() {Language.GetStringByKey("CYBER_EMERGENCY_OPT_Sindaco"), Language.GetStringByKey("CYBER_EMERGENCY_OPT_Vicesindaco"), Language.GetStringByKey("CYBER_EMERGENCY_OPT_Preside"), Language.GetStringByKey("CYBER_EMERGENCY_OPT_Docente")};

        }


        private async void BtnSendEmergencyCyber_Clicked(object sender, EventArgs e)
        {
            var isSended = false;
            if (viewModel.CyberRequest != null)
            {
                // If name, surname, email or role is null or empty, the error label shows and
                // nothing is sent.
                if (!String.IsNullOrEmpty(viewModel.CyberRequest.Name) && !String.IsNullOrEmpty(viewModel.CyberRequest.Surname) && !String.IsNullOrEmpty(viewModel.CyberRequest.Email) && !String.IsNullOrEmpty(viewModel.CyberRequest.Role))
                {
                    lblError.IsVisible = false;
                    LoaderView.IsVisible = true;
                    isSended = await viewModel.SendEmailEmergencyService(viewModel.CyberRequest);
                    LoaderView.IsVisible = false;

                }
                else
                {
                    lblError.IsVisible = true;
                }                
            }
            // This stays false after a validation failure or a null request, so the page stays
            // open for correction.
            if (isSended)
            {
                await Navigation.PopAsync();
            }
        }       

        private void BackButton_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
