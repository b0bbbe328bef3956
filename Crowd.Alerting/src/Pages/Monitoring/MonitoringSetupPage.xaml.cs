/*
 * Drives a Xamarin.Forms page where the user sets up a monitoring request before it is created.
 * The constructor copies the passed config into a CreateMonitoring request and picks which inputs
 * to show: a letter picker when a code is required, and for the time a fixed value, a list of
 * typologies, or manual minute entry. The tap handlers write the chosen letter or time straight
 * into that shared request. The confirm handler validates it, sends it with the last valid
 * coordinates, and on a non-null response moves to the monitoring page.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using Crowd.Alerting.Services;
using Crowd.Alerting.ViewModels;
using MediaManager;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Crowd.Alerting.Pages.Monitoring
{
    public partial class MonitoringSetupPage : BaseContentPage
    {
        #region PRIVATE

        private MonitoringSetupViewModel ViewModel;
        private MonitoringConfigApp MonitoringConfigApp;
        /// <summary>
        /// Request under construction: filled by SetupMonitoringConfig and the tap handlers, sent
        /// by the confirm handler.
        /// </summary>
        private CreateMonitoring CreateMonitoringConf = new CreateMonitoring();

        /// <summary>
        /// Blocks a second confirm while the create call is awaited; cleared once the handler
        /// finishes.
        /// </summary>
        private bool _alreadyConfirmClicked;

        #endregion PRIVATE

        public MonitoringSetupPage(MonitoringConfigApp monitoringConfigApp, string title)
        {
            InitializeComponent();

            MonitoringConfigApp = monitoringConfigApp;

            BindingContext = ViewModel = new MonitoringSetupViewModel();
            ViewModel.LblCurrentPosition = App.LASTAddressText;
            ViewModel.TitleMonitoring = title;
            // Must run after ViewModel and MonitoringConfigApp are assigned, since it reads both.
            SetupMonitoringConfig();
        }

        private void SetupMonitoringConfig()
        {
            CreateMonitoringConf.IDMonitoringConfig = MonitoringConfigApp.ID;
            if (MonitoringConfigApp.Code)
            {
                ViewModel.ViewSelectLetter = true;
            }
            // Time source order: a RequestTime on the config wins; else a single
            // ValueFixedKeepAlive typology supplies it silently; else any typologies are offered;
            // else minutes are typed.
            if (!MonitoringConfigApp.RequestTime.HasValue)
            {
                // Exactly one match is required; zero or several matches fall through to the
                // typology list.
                if (MonitoringConfigApp.UserTypology != null && MonitoringConfigApp.UserTypology.Where(x => x.Name == MonitoringConfigUserTypologyApp.ValueFixedKeepAlive).Count() == 1)
                {
                    CreateMonitoringConf.Time = MonitoringConfigApp.UserTypology.Where(x => x.Name == MonitoringConfigUserTypologyApp.ValueFixedKeepAlive).FirstOrDefault().RequestTime;
                }
                else if (MonitoringConfigApp.UserTypology != null && MonitoringConfigApp.UserTypology.Count > 0)
                {
                    ViewModel.ViewSelectTimeType = true;
                    ViewModel.MonitoringTimeTypology = new ObservableCollection<MonitoringConfigUserTypologyApp>(MonitoringConfigApp.UserTypology);
                }
                else ViewModel.ViewInsertTime = true;
            }
            else
            {
                CreateMonitoringConf.Time = MonitoringConfigApp.RequestTime.Value;
            }

            // One unselected entry per character of Constants.Alphabet.
            ViewModel.LetterToChoose = new ObservableCollection<MonitoringLetter>(Constants.Alphabet.Select(x => new MonitoringLetter { Letter = x.ToString(), IsSelected = false }).ToList());
        }

        private void BackButton_Tapped(Object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void OSIconButton_OnButtonClicked(object sender, EventArgs e)
        {
            if (!_alreadyConfirmClicked)
            {
                _alreadyConfirmClicked = true;
                // Raised only when the picker is shown and no letter has been tapped.
                ViewModel.ErrorSelectLetter = ViewModel.ViewSelectLetter && string.IsNullOrEmpty(CreateMonitoringConf.Code) && MonitoringConfigApp.Code;
                if (ViewModel.ViewInsertTime)
                {
                    // With manual entry the minutes are read again on every confirm.
                    CreateMonitoringConf.Time = null;
                }
                // Minutes become seconds: 5 minutes gives Time 300. A zero value leaves Time null,
                // so the time error below is raised.
                if (!CreateMonitoringConf.Time.HasValue && ViewModel.MonitoringMinute != 0)
                {
                    CreateMonitoringConf.Time = ViewModel.MonitoringMinute * 60;
                }
                ViewModel.ErrorInsertTime = ViewModel.ViewInsertTime && !CreateMonitoringConf.Time.HasValue;
                // A tapped typology has already set Time, so this error means nothing was chosen.
                ViewModel.ErrorSelectTimeType = ViewModel.ViewSelectTimeType && !CreateMonitoringConf.Time.HasValue;
                if (!ViewModel.ErrorSelectTimeType && !ViewModel.ErrorInsertTime && !ViewModel.ErrorSelectLetter)
                {
                    var response = await MonitoringViewModel.CreateMonitoring(Settings.LastValidLatitude.ToString(), Settings.LastValidLongitude.ToString(), CreateMonitoringConf);
                    // On a null response the page stays open and the reset flag lets the user
                    // retry.
                    if (response != null)
                    {
                        App.DoMonitoringPage(response.ConvertTOView());
                    }
                }
                _alreadyConfirmClicked = false;
            }
        }

        private void Letter_Tapped(object sender, EventArgs e)
        {
            if (sender is Frame frame)
            {
                if (frame.BindingContext is MonitoringLetter letter)
                {
                    foreach (var item in ViewModel.LetterToChoose)
                    {
                        // Only the tapped letter stays selected; the previous choice is cleared
                        // and Code takes the new letter.
                        item.IsSelected = item.Letter == letter.Letter;
                        if (item.Letter == letter.Letter)
                        {
                            CreateMonitoringConf.Code = item.Letter;
                        }
                    }
                }
            }
        }

        private void TypologyTime_Tapped(object sender, EventArgs e)
        {
            if (sender is Frame frame)
            {
                if (frame.BindingContext is MonitoringConfigUserTypologyApp timeConf)
                {
                    foreach (var item in ViewModel.MonitoringTimeTypology)
                    {
                        // Same single-selection rule as the letters; Time takes the tapped item's
                        // RequestTime, which confirm keeps because only manual entry clears it.
                        item.IsSelected = item.Name == timeConf.Name;
                        if (item.Name == timeConf.Name)
                        {
                            CreateMonitoringConf.Time = item.RequestTime;
                        }
                    }
                }
            }
        }

        private void ConfigureTypologyTime_Tapped(object sender, EventArgs e)
        {
            App.DoSafeNetLinks(null);
        }
    }
}
