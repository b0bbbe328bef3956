using System;

namespace Crowd.Alerting.Pages
{
    /// <summary>
    /// One button of a popup: its caption, whether it shows, and what a tap does.
    /// </summary>
    public class ButtonConfig
    {
        public bool IsVisible { get; set; }

        public string Text { get; set; }

        public Action BtnAction { get; set; }
    }
}
