/*
 * Full detail of one alert for display: location, category, confirm, reject and comment counts and
 * lists, pin images as strings, and flags for the actions a user may take. Most members are plain
 * auto-properties. ViewDetailPhoto, CreatorNameView and DescriptionToView raise change
 * notifications through SetPropertyChanged, so bound views refresh when they are set. State drives
 * the derived members: Active tests it, StateToView turns it into a translation key, and
 * StateViewTranslated looks that key up through Helpers.Language.
 */
using System;
using System.Collections.Generic;

namespace Crowd.Alerting.Models
{
    public class SAFE_AlertDetail : BaseBindingModel
    {
        #region Override

        /// <summary>
        /// Backing field for DescriptionToView, which is the only code that writes it through
        /// SetPropertyChanged.
        /// </summary>
        private string descriptionToView;

        #endregion Override
        private bool viewDetailPhoto;

        public string lang1 { get; set; }
        public string lang2 { get; set; }
        public string CategoryDescription { get; set; }
        public string SubCategoryDescription { get; set; }
        public string CertifiedRoleImage { get; set; }
        public string CreatorName { get; set; }
        public string TimeToOpen { get; set; }

        public Guid ID { get; set; }
        public Guid? IDAlertCategory { get; set; }
        public Guid? IDAlertSubCategory { get; set; }
        public Guid? IDRelatedVehicle { get; set; }
        public string Address { get; set; }
        public string Locality { get; set; }
        public string Description { get; set; }
        public DateTime? InsertDate { get; set; }

        public int Reliability { get; set; }
        public string State { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public int? RadiusAction { get; set; }
        public int? RadiusInsert { get; set; }
        public Guid? IDUser { get; set; }

        // N.B: quando il popup è relativo alla zona utente va avvisato
        public int? UserAlertDefined { get; set; }
        public int? UserInZone { get; set; }

        public int nConfirm { get; set; }

        public int nReject { get; set; }

        public int nComment { get; set; }

        /// <summary>
        /// Empty when InsertDate is null. The "/" in the custom format is replaced by the current
        /// culture's date separator, and HH gives a 24-hour clock.
        /// </summary>
        public string InsertDateStr => InsertDate?.ToString("dd/MM/yyyy HH:mm") ?? "";

        public string PinImage64String_ImagePinPoint { get; set; }
        public string PinImage64String_ImagePinPointSmall { get; set; }
        public string PinImage64String_ImageCategory { get; set; }
        public string PinImage64String_ImageSubCategory { get; set; }

        public bool AlertSharable { get; set; }

        public bool ConfirmRejectEnable { get; set; }
        public bool HideConfirmReject { get; set; }
        public bool ForwardEnable { get; set; }
        public bool RejectEnable { get; set; }
        public string TranslateKeyErrorMessage { get; set; }
        public bool ZoneResponsible { get; set; }
        public string TakeInChargeUser { get; set; }
        public string Phone { get; set; }
        public List<SAFE_AlertConfirmation> listConfirmation { get; set; }
        public List<SAFE_AlertConfirmation> listRejection { get; set; }
        public List<SAFE_AlertReport> listComment { get; set; }

        public bool ViewDetailPhoto
        {
            get => viewDetailPhoto;

            set => this.SetPropertyChanged(ref viewDetailPhoto, value);
        }

        // Anagrafica Mittente Protezione Civile
        public String CreatorNameView
        {
            get => creatorNameView;
            set => this.SetPropertyChanged(ref creatorNameView, value);
        }
        /// <summary>
        /// A public field rather than a property, so it raises no change notification and a
        /// Xamarin.Forms binding cannot target it.
        /// </summary>
        public String PhoneCreator = "";
        private String creatorNameView = "";
        /// <summary>
        /// The comparisons are exact and case-sensitive, so null, "open" and any unknown state
        /// count as active.
        /// </summary>
        public bool Active =>
            State != "managed" && State != "rejected" && State != "closed";

        // Immagini dei dettagli da far vedere nel popupDettaglio
        public string VehiclePhoto { get; set; }
        public string VehiclePlatePhoto { get; set; }
        public string AbsVehiclePhoto { get; set; }
        public string AbsVehiclePlatePhoto { get; set; }

        public string AlertPhoto { get; set; }
        public string AbsAlertPhoto { get; set; }

        // Override setter and getter
        public string DescriptionToView
        {
            get => descriptionToView;

            set => this.SetPropertyChanged(ref descriptionToView, value);
        }

        /// <summary>
        /// Returns "" when State is "open", because StateToView gives null in that case; every
        /// other state is translated from its key.
        /// </summary>
        public string StateViewTranslated
        {
            get
            {
                if (string.IsNullOrWhiteSpace(StateToView))
                {
                    return "";
                }
                return Helpers.Language.GetStringByKey(StateToView);
            }
        }
        /// <summary>
        /// Maps State to a translation key. "managed", "closed" and "rejected" each get their own
        /// key, and "open" gives null. Any other value, including null, gives AlertState_Working;
        /// for example, a null State passes the null != "open" test and reaches that branch.
        /// </summary>
        public string StateToView
        {
            get
            {
                if (State == "managed")
                {
                    return "AlertState_Managed";
                }
                else if (State == "closed")
                {
                    return "AlertState_Closed";
                }
                else if (State == "rejected")
                {
                    return "AlertState_Rejected";
                }
                else if (State != "open")
                {
                    return "AlertState_Working";
                }
                return null;
            }
        }
    }
}
