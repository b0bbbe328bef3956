/*
 * Holds the bindable state of the monitoring setup screen: title and label texts, a monitoring
 * time in minutes, the letters and time typologies to choose from, and flags that show input
 * sections or mark input errors. Every settable property notifies through SetPropertyChanged. The
 * premium checks are read-only values computed from App.ActiveModules.
 */
using Crowd.Alerting.Models;
using Crowd.Alerting.Models.Monitoring;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Crowd.Alerting.ViewModels
{
    public class MonitoringSetupViewModel : BaseViewModel
    {
        /// <summary>
        /// Raises notification for the named property through the base class, with an empty name by
        /// default. IsFreeAccount and CanTrip have no setters and never notify when
        /// App.ActiveModules changes, so a caller has to use this to refresh them.
        /// </summary>
        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }
        private string titleMonitoring;
        public string TitleMonitoring
        {
            get { return titleMonitoring; }
            set { SetPropertyChanged(ref titleMonitoring, value); }
        }
        private string lblCurrentPosition;
        public string LblCurrentPosition
        {
            get { return lblCurrentPosition; }
            set { SetPropertyChanged(ref lblCurrentPosition, value); }
        }
        private string lblCustomMSGAlert;
        public string LblCustomMSGAlert
        {
            get { return lblCustomMSGAlert; }
            set { SetPropertyChanged(ref lblCustomMSGAlert, value); }
        }
        /// <summary>
        /// Starts at 5 minutes; the setter stores any value, and input problems are reported
        /// through ErrorInsertTime.
        /// </summary>
        private int monitoringMinute = 5;
        public int MonitoringMinute
        {
            get { return monitoringMinute; }
            set { SetPropertyChanged(ref monitoringMinute, value); }
        }
        private ObservableCollection<MonitoringLetter> letterToChoose = new ObservableCollection<MonitoringLetter>();
        public ObservableCollection<MonitoringLetter> LetterToChoose
        {
            get { return letterToChoose; }
            set { SetPropertyChanged(ref letterToChoose, value); }
        }
        private ObservableCollection<MonitoringConfigUserTypologyApp> monitoringTimeTypology = new ObservableCollection<MonitoringConfigUserTypologyApp>();
        public ObservableCollection<MonitoringConfigUserTypologyApp> MonitoringTimeTypology
        {
            get { return monitoringTimeTypology; }
            set { SetPropertyChanged(ref monitoringTimeTypology, value); }
        }
        #region View_NOTIFY
        /// <summary>
        /// The three input-section visibility flags all start hidden.
        /// </summary>
        private bool viewInsertTime = false;
        public bool ViewInsertTime
        {
            get
            {
                return viewInsertTime;
            }
            set { SetPropertyChanged(ref viewInsertTime, value); }
        }
        private bool viewSelectTimeType = false;
        public bool ViewSelectTimeType
        {
            get
            {
                return viewSelectTimeType;
            }
            set { SetPropertyChanged(ref viewSelectTimeType, value); }
        }
        private bool viewSelectLetter = false;
        public bool ViewSelectLetter
        {
            get
            {
                return viewSelectLetter;
            }
            set { SetPropertyChanged(ref viewSelectLetter, value); }
        }
        private bool errorSelectLetter = false;
        /// <summary>
        /// Indica un errore in fase di selezione della lettera
        /// </summary>
        public bool ErrorSelectLetter
        {
            get { return errorSelectLetter; }
            set { SetPropertyChanged(ref errorSelectLetter, value); }
        }
        private bool errorInsertTime = false;
        /// <summary>
        /// Indica un errore in fase di inserimento di un tempo maggiore di zero
        /// </summary>
        public bool ErrorInsertTime
        {
            get { return errorInsertTime; }
            set { SetPropertyChanged(ref errorInsertTime, value); }
        }
        private bool errorSelectTimeType = false;
        /// <summary>
        /// Indica un errore in fase di selezone di una unità di tempo
        /// </summary>
        public bool ErrorSelectTimeType
        {
            get { return errorSelectTimeType; }
            set { SetPropertyChanged(ref errorSelectTimeType, value); }
        }
        #endregion

        #region TripPremium
        /// <summary>
        /// Indica che si tratta di un account free e di conseguenza utenti NON premium
        /// </summary>
        public bool IsFreeAccount
        {
            get
            {
                // A null ActiveModules counts as a free account. Module names are compared with
                // the enum member's name, so the module must be listed with exactly the text
                // SAFENET_PREMIUM.
                return !(App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString()) ?? false);
            }
        }
        /// <summary>
        /// Indica che è abilitata la funzionalità del "TRIP" che presuppone utente e account premium
        /// </summary>
        public Boolean CanTrip
        {
            get
            {
                // A null ActiveModules gives false; in every case this is the negation of
                // IsFreeAccount.
                return (App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString()) == true);
            }
        }
        #endregion
    }
}
