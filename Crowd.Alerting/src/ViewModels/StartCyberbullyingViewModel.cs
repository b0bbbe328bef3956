/*
 * Backs the start page of the cyberbullying module with bindable fields for the title, the voucher
 * code and its error text, a disable flag, voucher-field and promotion-popup visibility and an iOS
 * price. Most display values are read-only properties recomputed on every read by finding, in
 * App.ActiveModules, the module whose Name equals the CYBERBULLYING key. Two ApiService calls
 * fetch a webinar by id and subscribe the user to a trial of a module.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Models;
using Crowd.Alerting.Request;
using Crowd.Alerting.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Crowd.Alerting.ViewModels
{
    public class StartCyberbullyingViewModel : BaseViewModel
    {
        private string titlePage;
        public string TitlePage
        {
            get
            {
                return titlePage;
            }
            set
            {
                SetPropertyChanged(ref titlePage, value);
            }
        }

        private string voucherCodeError;
        public string VoucherCodeError
        {
            get { return voucherCodeError; }
            set
            {
                SetPropertyChanged(ref voucherCodeError, value);
            }
        }

        private string voucherCode;
        public string VoucherCode
        {
            get { return voucherCode; }
            set
            {
                SetPropertyChanged(ref voucherCode, value);
            }
        }

        private bool disableFunction;
        public bool DisableFunction
        {
            get { return disableFunction; }
            set
            {
                SetPropertyChanged(ref disableFunction, value);
            }
        }

        private bool viewVoucherField;
        public bool ViewVoucherField
        {
            get { return viewVoucherField; }
            set
            {
                SetPropertyChanged(ref viewVoucherField, value);
            }
        }

        private bool promotionPopupIsVisible;
        public bool PromotionPopupIsVisible
        {
            get { return promotionPopupIsVisible; }
            set
            {
                SetPropertyChanged(ref promotionPopupIsVisible, value);
            }
        }

        /// <summary>
        /// The computed properties below have no setters, so this re-notification by name is how
        /// their bindings can be re-read after App.ActiveModules changes.
        /// </summary>
        public void ReBindModel(string obj = "")
        {
            SetPropertyChanged(obj);
        }

        /// <summary>
        /// When no matching module exists, ?. yields null and string concatenation treats it as
        /// empty, so the result is the localized label followed by a single space.
        /// </summary>
        public string PoweredByString => (Language.GetStringByKey("Lbl_Module_PoweredBy") + " " + App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString())?.ModuleVoucherPoweredBy);
        public AppModule ModuleActive => (App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString()));
        /// <summary>
        /// True only when the module exists and its PoweredBy text is non-empty.
        /// </summary>
        public bool IsPoweredByVisible => !String.IsNullOrEmpty(App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString())?.ModuleVoucherPoweredBy); 
        /// <summary>
        /// Written as != true so that a null ActiveModules counts as free: null != true is true,
        /// and a list without the module gives false != true, also true.
        /// </summary>
        public bool IsFreeAccount => (App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString()) != true);
        /// <summary>
        /// The == true turns a null ActiveModules into false; the module must be present and have
        /// TrialEnabled set.
        /// </summary>
        public bool TrialEnabled => (App.ActiveModules?.Any(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString() && x.TrialEnabled) == true);
        public string WhatGetDescText => (App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString()))?.ModuleDescription;
        /// <summary>
        /// Same pattern as PoweredByString: with no module, only the localized button label and a
        /// trailing space remain.
        /// </summary>
        public string BtnSubscribeText => (Language.GetStringByKey("SUBSCRIBE_MODAL_BTN_SUBSCRIBE_PART1") + " " + App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString())?.PriceDescription);
        public string HowMuchDescText => (App.ActiveModules?.FirstOrDefault(x => x.Name == AppModule.AppModuleKey.CYBERBULLYING.ToString()))?.PriceDescription;
        
        private string iOSPrice;
        public string IOSPrice
        {
            get { return iOSPrice; }
            set { SetPropertyChanged(ref iOSPrice, value); }
        }

        /// <summary>
        /// Returns the Data of the response when one came back, otherwise null.
        /// </summary>
        public async Task<AppWebinar> GetWebinarByUid(string idWebinar)
        {
            using (var service = new ApiService())
            {
                var result = await service.GetWebinarByUid(idWebinar);
                if (result != null) return result.Data;
            }

            return null;
        }

        /// <summary>
        /// Wraps the module id in the request object and returns the Data flag of the reply as the
        /// result.
        /// </summary>
        public async Task<bool> SubscribeToTrialModuleForZone(int idModule)
        {
            using (var service = new ApiService())
            {
                Module_SubscribeToTrialModuleForZone_IN param = new Module_SubscribeToTrialModuleForZone_IN()
                {
                    IdModule = idModule
                };
                var result = await service.SubscribeToTrialModuleForZone(param);
                return result.Data;
            }
        }
    }
}
