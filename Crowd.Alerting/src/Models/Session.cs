/*
 * Holds the state of an image viewer: the selected image with its title and description, a back
 * command, and a mode flag. These are auto-properties, so setting them raises no notification on
 * their own.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Models
{
    public class Session : BaseBindingModel
    {
        public string ImageSelected { get; set; }
        public string ImageSelectedTitle { get; set; }
        public string ImageSelectedDesc { get; set; }
        public Command ImageCommandBack { get; set; }
        public bool ClickCenterMode { get; set; }
    }
}
