/*
 * Holds bindable state for a monitoring screen. Each stored property's setter passes its backing
 * field by ref to the base class's SetPropertyChanged. The read-only properties have no field or
 * setter. They are recomputed from App.ActiveModules on every read, by finding the module whose
 * Name equals the SAFENET_PREMIUM key string. ReBindModel passes a property name to the base
 * class, since the setters here never touch those computed values.
 */
using Xamarin.Forms;
using Crowd.Alerting.Helpers;
using System.Linq;
using Crowd.Alerting.Models;
using Newtonsoft.Json;

namespace Crowd.Alerting.ViewModels
{
    public class StartMonitoringViewModel : BaseViewModel
    {
        /// <summary>
        /// The default passes an empty string as the name to the single-argument SetPropertyChanged
        /// overload.
        /// </summary>
        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        private string iOSPrice;
        public string IOSPrice
        {
            get => iOSPrice;
            set => SetPropertyChanged(ref iOSPrice, value);
        }

        private FormattedString emergencyNumberLbl;
        public FormattedString EmergencyNumberLbl
        {
            get => emergencyNumberLbl;
            set => SetPropertyChanged(ref emergencyNumberLbl, value);
        }

        private string titleMonitoring;
        public string TitleMonitoring
        {
            get => titleMonitoring;
            set => SetPropertyChanged(ref titleMonitoring, value);
        }

        private bool disableFunction;
        public bool DisableFunction
        {
            get => disableFunction;
            set => SetPropertyChanged(ref disableFunction, value);
        }

        private string lblCurrentPosition;
        public string LblCurrentPosition
        {
            get => lblCurrentPosition;
            set => SetPropertyChanged(ref lblCurrentPosition, value);
        }

        private string lblCustomMSGAlert;
        public string LblCustomMSGAlert
        {
            get => lblCustomMSGAlert;
            set => SetPropertyChanged(ref lblCustomMSGAlert, value);
        }

        /// <summary>
        /// With a null module list or no matching module, the lookup yields null, and string
        /// concatenation treats that as empty, leaving the localized label plus a trailing space.
        /// </summary>
        public string PoweredByString => Language.GetStringByKey("Lbl_Module_PoweredBy") + " " + App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())?.ModuleVoucherPoweredBy;
        /// <summary>
        /// This is true only when a matching module exists with a non-empty ModuleVoucherPoweredBy.
        /// A null list gives false.
        /// </summary>
        public bool IsPoweredByVisible => !string.IsNullOrEmpty(App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())?.ModuleVoucherPoweredBy);
        /// <summary>
        /// A null module list falls to false through ?? and so reads as a free account. Any
        /// matching module makes this false.
        /// </summary>
        public bool IsFreeAccount => !(App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString()) ?? false);
        public string BtnSubscribeText => Language.GetStringByKey("SUBSCRIBE_MODAL_BTN_SUBSCRIBE_PART1") + " " + App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())?.PriceDescription;
        /// <summary>
        /// The name match and TrialEnabled must hold on the same module. A null list gives false.
        /// </summary>
        public bool TrialEnabled => App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString() && x.TrialEnabled) ?? false;
        public string WhatGetDescText => App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())?.ModuleDescription;
        public string HowMuchDescText => App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.SAFENET_PREMIUM.ToString())?.PriceDescription;
    }
}
