using System;
using System.Collections.Generic;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A purchasable module of the app (cyberbullying, SafeNet premium, information packs) with the
    /// user's subscription state in the current zone.
    /// </summary>
    public class AppModule : BaseBindingModel
    {
        /// <summary>
        /// Module names as the server sends them in Name.
        /// </summary>
        public enum AppModuleKey
        {
            CYBERBULLYING,
            SAFENET_PREMIUM,
            AIRPORT_SECURITY
        }

        /// <summary>
        /// Product ids of the modules in the App Store.
        /// </summary>
        public enum AppModuleIOSKey
        {
            Cyber,
            Seguimi
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string ModuleDescription { get; set; }
        public string ModuleVoucherPoweredBy { get; set; }
        public string PriceDescription { get; set; }
        public string Currency { get; set; }
        public decimal? UnitAmountDecimal { get; set; }
        public bool TrialEnabled { get; set; }
        public List<Guid?> IdsGroupEnableTrialForUserInZone { get; set; }

        public bool BuyedForUser { get; set; }
        public bool BuyedWithVoucher { get; set; }
        public bool? IsBuyedWithGaming { get; set; }

        /// <summary>
        /// Subscription state as the server describes it; empty when the module is not bought.
        /// </summary>
        public string State { get; set; }
        public DateTime? EndDate { get; set; }

        public string EndDateString => EndDate.HasValue ? EndDate.Value.ToString("dd/MM/yyyy") : "";

        public Color ColorState => BuyedForUser ? Constants.LightGreen : Constants.LightRed;

        /// <summary>
        /// On iOS a store subscription can only be cancelled from the device settings.
        /// </summary>
        public bool ViewUnsubscribeLabelIos => BuyedForUser && !BuyedWithVoucher && !IsBuyedWithGaming.GetValueOrDefault() && Device.RuntimePlatform == Device.iOS;

        public bool ViewUnsubscribeButton => BuyedForUser && !BuyedWithVoucher && !IsBuyedWithGaming.GetValueOrDefault() && Device.RuntimePlatform != Device.iOS;

        public string BtnSubscribeText => Language.GetStringByKey("SUBSCRIBE_MODAL_BTN_SUBSCRIBE_PART1") + " " + PriceDescription;
    }
}
