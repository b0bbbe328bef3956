/*
 * Holds the data for one function entry: its title, key, image name, the command to run, and the
 * image's height and margin.
 */
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    public class FunctionItem
    {
        public string TitleFunction { get; set; }
        public string KeyFunction { get; set; }
        public string ImgSVGFunction { get; set; }
        public Command CommandFunction { get; set; }
        public double HeigthFunctionImg { get; set; }
        public Thickness MarginFunctionImg { get; set; }
    }
}
