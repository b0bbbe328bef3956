/*
 * Data models for alerts, their per-language category and subcategory texts, confirmations,
 * reports and category settings, each deriving from BaseBindingModel and mostly holding plain
 * auto-properties. Alert and AlertMap use string IDs and float coordinates. AppAlert uses Guid IDs
 * and nullable decimal coordinates, and adds read-only properties that are recomputed on every
 * read: a formatted category text, a date string and a category pin image. Alert and AppAlert
 * share one rule for whether an alert counts as active, and that rule looks only at the State
 * string.
 */
using System;
using System.Collections.Generic;
using Crowd.Alerting.Helpers;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{

    /// <summary>
    /// Full alert record; its CategoryDescription and SubCategoryDescription lists hold description
    /// entries that each carry their own IDLanguage.
    /// </summary>
    public class Alert : BaseBindingModel
    {
        #region Original JSON fields

        public string ID { get; set; }

        public string IDAlertCategory { get; set; }

        public string IDAlertSubCategory { get; set; }

        public string IDUser { get; set; }

        public int Utenti { get; set; }

        public decimal Densita { get; set; }

        public decimal Distanza { get; set; }

        public string DistanzaString { get; set; }

        public int Stars { get; set; }

        public string CertifiedRoleImage { get; set; }

        public float Longitude { get; set; }

        public float Latitude { get; set; }

        public DateTime InsertDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Description { get; set; }

        public string AlertPhoto { get; set; }

        public string Address { get; set; }

        public int nConfirm { get; set; }

        public int nReject { get; set; }

        public int nComment { get; set; }

        public int Reliability { get; set; }

        public string CreatorName { get; set; }

        public string ConfirmList { get; set; }

        public string RejectList { get; set; }

        public string CategoryDesc { get; set; }

        public string State { get; set; }

        public string PinImage64String_ImagePinPoint { get; set; }

        public string PinImage64String_ImagePinPointSmall { get; set; }

        public string PinImage64String_ImageCategory { get; set; }

        public string PinImage64String_ImageSubCategory { get; set; }

        public string TimeToOpen { get; set; }

        public List<CategoryDescription> CategoryDescription { get; set; }

        public List<SubCategoryDescription> SubCategoryDescription { get; set; }

        /// <summary>
        /// Nullable, so null can mean that no value was given, which stays distinct from 0.
        /// </summary>
        public int? UserAlertDefined { get; set; }

        public string IDRelatedVehicle { get; set; }

        public string VehiclePhoto { get; set; }

        public string VehiclePlatePhoto { get; set; }

        public bool FromPhoneWithDev { get; set; }

        public bool ZoneResponsible { get; set; }

        public string TakeInChargeUser { get; set; }

        public bool IsView { get; set; }
        #endregion

        #region Instance parameteres

        /// <summary>
        /// True for any State other than the exact, case-sensitive strings "managed", "rejected"
        /// and "closed", so a null, empty or differently cased state such as "Closed" counts as
        /// active. Keep this in step with AppAlert.Active, which tests the same three states.
        /// </summary>
        public bool Active { get { return State != "managed" && State != "rejected" && State != "closed"; } }

        #endregion

        /// <summary>
        /// Properties keep their defaults (null, 0, false, DateTime.MinValue) until they are
        /// assigned.
        /// </summary>
        public Alert()
        {
        }

    }

    /// <summary>
    /// Alert variant with Guid keys and nullable coordinates and dates, so absent values stay null;
    /// the second region adds view-ready properties derived from these fields.
    /// </summary>
    public class AppAlert : BaseBindingModel
    {
        #region Original JSON fields

        public Guid ID { get; set; }

        public Guid? IDAlertCategory { get; set; }

        public string AlertCategoryDescription { get; set; }

        public Guid? IDAlertSubCategory { get; set; }

        public string AlertSubCategoryDescription { get; set; }

        public Guid? IDUser { get; set; }

        public decimal? Longitude { get; set; }

        public decimal? Latitude { get; set; }

        public DateTime? InsertDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string Description { get; set; }

        public string AlertPhoto { get; set; }

        public string State { get; set; }

        public string Address { get; set; }

        public string ShortName { get; set; }

        public string Administrative_area_level_1 { get; set; }

        public string Administrative_area_level_2 { get; set; }

        public string Administrative_area_level_3 { get; set; }

        public string Colloquial_area { get; set; }

        public string Locality { get; set; }

        public string Sublocality { get; set; }

        public string Neighborhood { get; set; }

        public string Country { get; set; }

        public int NConfirm { get; set; }

        public int NReject { get; set; }

        #endregion

        #region Instance parameteres
        /// <summary>
        /// Recomputed on each read by passing the raw AlertCategoryDescription to
        /// Language.GetFormattedStringByString with false; nothing is cached.
        /// </summary>
        public FormattedString AlertCategoryDescriptionView
        {
            get { return Language.GetFormattedStringByString(AlertCategoryDescription, false); }
        }

        public string DateView
        {
            // Null when InsertDate has no value; otherwise gives a two-digit day and month and a
            // four-digit year, and the "/" in this custom format is replaced by the current
            // culture's date separator.
            get { return (InsertDate.HasValue) ? InsertDate.Value.ToString("dd/MM/yyyy") : null; }
        }

        public bool Active { get { return State != "managed" && State != "rejected" && State != "closed"; } }

        /// <summary>
        /// Builds a fresh image on every read, so a binding that reads it repeatedly repeats the
        /// composition and the decoding each time.
        /// </summary>
        public ImageSource SourceImageCustom
        {
            get
            {
                // Requires IDAlertCategory to have a value, because reading Value on an empty
                // Guid? throws InvalidOperationException; the composer receives the category Guid
                // as text along with the current Active value.
                var imageCategoryEncoded = Services.ImageComposer.GetFromResources(IDAlertCategory.Value.ToString(), "CATEGORY_PIN", 9, Active);
                // The composer's result must be Base64 text, because any other input makes
                // Convert.FromBase64String throw FormatException.
                byte[] imageCategory64 = Convert.FromBase64String(imageCategoryEncoded);
                // Each call of the factory wraps the same decoded bytes in a new MemoryStream, so
                // the image source can reopen the stream without decoding again.
                return ImageSource.FromStream(() => new System.IO.MemoryStream(imageCategory64));
            }
        }

        #endregion

        public AppAlert()
        {
        }

    }

    /// <summary>
    /// Holds a subset of Alert's properties with the same names and types: position, state,
    /// category and address data only.
    /// </summary>
    public class AlertMap : BaseBindingModel
    {
        #region Original JSON fields

        public string ID { get; set; }

        public string IDUser { get; set; }

        public float Longitude { get; set; }

        public float Latitude { get; set; }

        public DateTime InsertDate { get; set; }

        public int Reliability { get; set; }

        public string State { get; set; }

        public string IDRelatedVehicle { get; set; }

        public string IDAlertCategory { get; set; }

        public string IDAlertSubCategory { get; set; }

        public string Address { get; set; }

        public List<CategoryDescription> CategoryDescription { get; set; }

        public List<SubCategoryDescription> SubCategoryDescription { get; set; }

        #endregion

        public AlertMap()
        {
        }

    }

    /// <summary>
    /// Title and description for one category in one language, linked through IDAlertCategory and
    /// IDLanguage.
    /// </summary>
    public class CategoryDescription : BaseBindingModel
    {
        #region Original JSON fields
        public string ID { get; set; }
        public string IDAlertCategory { get; set; }
        public string IDLanguage { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LanguageDescription { get; set; }
        #endregion

        public CategoryDescription()
        {
        }
    }

    /// <summary>
    /// Same shape as CategoryDescription, but linked to a subcategory through IDAlertSubCategory.
    /// </summary>
    public class SubCategoryDescription : BaseBindingModel
    {
        #region Original JSON fields
        public string ID { get; set; }
        public string IDAlertSubCategory { get; set; }
        public string IDLanguage { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LanguageDescription { get; set; }
        #endregion

        public SubCategoryDescription()
        {
        }
    }

    /// <summary>
    /// Per-user entry on the alert named by IDAlert, with IsConfirmed and IsVisible flags and
    /// creator display data.
    /// </summary>
    public class AlertConfirmation : BaseBindingModel
    {
        #region Original JSON fields
        public string ID { get; set; }
        public string IDUser { get; set; }
        public string IDAlert { get; set; }
        public DateTime InsertDate { get; set; }
        public int Reliability { get; set; }
        public bool IsConfirmed { get; set; }
        public bool IsVisible { get; set; }
        public string CreatorName { get; set; }
        public string TimeToOpen { get; set; }
        public int Stars { get; set; }
        public string CertifiedRoleImage { get; set; }
        public string Address { get; set; }
        #endregion

        public AlertConfirmation()
        {
        }
    }

    public class AlertReport : BaseBindingModel
    {
        #region Original JSON fields
        public string ID { get; set; }
        public string IDUser { get; set; }
        public string IDAlert { get; set; }
        public string Description { get; set; }
        public DateTime InsertDate { get; set; }
        public int Reliability { get; set; }
        public bool IsVisible { get; set; }
        public string CreatorName { get; set; }
        public string TimeToOpen { get; set; }
        public int Stars { get; set; }
        public string CertifiedRoleImage { get; set; }
        #endregion

        public AlertReport()
        {
        }


    }

    /// <summary>
    /// Flags for the category with this Guid, together with an AdditionalInfoList of extra items.
    /// </summary>
    public class AlertCategoryMODE : BaseBindingModel
    {
        public Guid ID { get; set; }

        public bool VISIBLE { get; set; }

        public bool DISABLE { get; set; }

        public bool TESTUNIT { get; set; }

        public bool ISTERRITORIAL { get; set; }

        public bool ISPERSONAL { get; set; }
        public bool ENABLEPHOTO { get; set; }

        public bool NumeroPianoNecessario { get; set; }

        public List<AdditionalInfo> AdditionalInfoList { get; set; }
    }

}
