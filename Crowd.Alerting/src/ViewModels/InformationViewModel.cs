using Xamarin.Forms;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// A communication shown as HTML, with its title and an optional attachment link.
    /// </summary>
    public class InformationViewModel : BaseViewModel
    {
        string titleInformation;
        public string TitleInformation
        {
            get { return titleInformation; }
            set { SetPropertyChanged(ref titleInformation, value); }
        }

        string attachmentUrl;
        public string AttachmentUrl
        {
            get { return attachmentUrl; }
            set { SetPropertyChanged(ref attachmentUrl, value); }
        }

        HtmlWebViewSource htmlDescription;
        public HtmlWebViewSource HtmlDescription
        {
            get { return htmlDescription; }
            set { SetPropertyChanged(ref htmlDescription, value); }
        }
    }
}
