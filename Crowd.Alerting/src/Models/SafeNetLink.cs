/*
 * A link between a head user and a followed user, with a Status string. Display values are derived
 * from Status by exact match against the StatusValues names, so any other text falls through to
 * the defaults.
 */
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class SafeNetLink
    {
        public enum StatusValues    {   APPROVED, NOT_APPROVED, WAITING_APPROVAL    }

        public System.Guid ID { get; set; }


        public System.Guid? UserIDHead { get; set; }

        public System.Guid? UserIdFollowed { get; set; }



        public System.DateTime? Timestamp { get; set; }


        public string UserHeadUsername { get; set; }

        public string UserHeadPhone { get; set; }



        public string UserFollowedUsername { get; set; }

        public string UserFollowedPhone { get; set; }


        public string Status { get; set; }


        /// <summary>
        /// Approved and waiting use fixed hex colors. Not approved reads the ERROR_RED application
        /// resource, which must exist and hold a Color. Any other Status gives white.
        /// </summary>
        public Color ApprovedColor
        {
            get
            {
                if (Status == StatusValues.APPROVED.ToString())
                {
                    return Color.FromHex("#6AC423");
                }
                else if (Status == StatusValues.NOT_APPROVED.ToString())
                {
                    return (Color)Application.Current.Resources["ERROR_RED"];
                }
                else if (Status == StatusValues.WAITING_APPROVAL.ToString())
                {
                    return Color.FromHex("#FFEB3B");
                }

                return Color.White;
            }
        }



        public FormattedString DescriptionRequest
        {
            get
            {
                return Language.GetFormattedStringByString(Language.GetStringByKey("SAFENetLink_Alert").Replace("@SENDERLABEL@", UserFollowedUsername) + "§§" +  Language.GetFormattedStringByKey("1SAFENETLINK_POPUP_DESC_ASSOCIATION")?.ToString());
            }
        }

        /// <summary>
        /// True only when Status is exactly the WAITING_APPROVAL name.
        /// </summary>
        public bool ToApprove
        {
            get
            {
                return Status == StatusValues.WAITING_APPROVAL.ToString() ? true : false;
            }
        }
    }

}
