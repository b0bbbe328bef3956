using System;
using Crowd.Alerting.Helpers;
using Crowd.Alerting.Services;
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// A notification of the user's list (alert, communication, request service, game, webinar);
    /// also the communication returned by GetCommunicationById. Unread items show a bold title.
    /// </summary>
    public class AppNotification : BaseBindingModel
    {
        private bool isView;

        public Guid ID { get; set; }
        public string Typology { get; set; }
        public Guid IdObject { get; set; }
        public string IDAlertCategory { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionCutted { get; set; }
        public DateTime Date { get; set; }
        public string CommunicationTypology { get; set; }
        public string CommunicationTypologyIcon { get; set; }
        public string CommunicationAttachment { get; set; }

        public bool IsView
        {
            get => isView;
            set
            {
                if (SetPropertyChanged(ref isView, value))
                    SetPropertyChanged(nameof(TitleStyle));
            }
        }

        public string DateView => Date.ToString("dd/MM/yyyy HH:mm");

        public string CommunicationTypologyTranslated => string.IsNullOrEmpty(CommunicationTypology) ? "" : Language.GetStringByKey(CommunicationTypology);

        public Style TitleStyle => IsView ? AppStyles.Label_Black_MEDIUM_Center : AppStyles.Label_Blue_BIG_Center_Bold;

        public double SizeImage => 40;

        /// <summary>
        /// The pin of the alert's category; null when the notification has no category.
        /// </summary>
        public ImageSource SourceImageCustom
        {
            get
            {
                if (string.IsNullOrEmpty(IDAlertCategory))
                    return null;

                var encoded = ImageComposer.GetFromResources(IDAlertCategory, "CATEGORY_PIN", 9, true);
                if (string.IsNullOrEmpty(encoded))
                    return null;

                byte[] image = Convert.FromBase64String(encoded);
                return ImageSource.FromStream(() => new System.IO.MemoryStream(image));
            }
        }
    }
}
