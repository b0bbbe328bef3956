/*
 * Describes one panel tile: its SVG image, key, localized title, command and image sizing.
 */
namespace Crowd.Alerting.Models
{
    using Crowd.Alerting.Pages;
    using Newtonsoft.Json;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    /// <summary>
    /// Functionality class.
    /// </summary>
    public class FunctionItem
    {
        public string ImgSVGFunction { get; set; }

        /// <summary>
        /// Matched against the order setting's keys and, with the title, used to decide whether the
        /// list is replaced.
        /// </summary>
        public string KeyFunction { get; set; }

        public string TitleFunction { get; set; }

        public Command CommandFunction { get; set; }

        public double HeigthFunctionImg { get; set; }

        public Thickness MarginFunctionImg { get; set; }

    }
}
