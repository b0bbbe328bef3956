/*
 * Menu entry with a label Text, a Command, and IsClickable defaulting to true.
 */
using Xamarin.Forms;


namespace Crowd.Alerting.Models
{
    public class LeftMenuItem
    {
        public string Text { get; set; }
        public Command Command { get; set; }

        public bool IsClickable { get; set; } = true;

    }
}
