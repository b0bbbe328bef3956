/*
 * One confirmation or rejection of an alert by a user, with the place where it was given split
 * into country, administrative levels, locality and neighborhood.
 */
using System;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class SAFE_AlertConfirmation : BaseBindingModel
    {
        public int ID { get; set; }
        /// <summary>
        /// Nullable, so an entry may have no user attached.
        /// </summary>
        public Guid? IDUser { get; set; }
        public Guid IDAlert { get; set; }
        public DateTime Created { get; set; }
        public bool IsConfirmed { get; set; }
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
        public int Stars { get; set; }

        public string CertifiedRoleImage { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// Derived only from IsConfirmed, so there is no third state: any entry that is not
        /// confirmed counts as rejected.
        /// </summary>
        public bool IsRejected => !IsConfirmed;

        // ID FlowListView
        public string TimeToOpen { get; set; }
        /// <summary>
        /// The setters are internal, so only code in the same assembly fills these display strings;
        /// InsertDateStr is typed object rather than string.
        /// </summary>
        public string TimeToOpenStr { get; internal set; }
        public string LabelInsertStr { get; internal set; }
        public object InsertDateStr { get; internal set; }
    }
}
