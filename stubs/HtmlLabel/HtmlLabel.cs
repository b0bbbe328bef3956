// Stand-in for the HtmlLabel plugin (Xam.Plugin.HtmlLabel, assembly HtmlLabel.Forms.Plugin), not
// served: HtmlLabel is a Forms Label; with TextType="Html" Forms itself treats the text as HTML.
// The plugin's older namespaces, which the app names in usings, hold the same control.
namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Xamarin.Forms.Label
    {
    }
}

namespace HtmlLabel.Forms.Plugin.Abstractions
{
    public class HtmlLabel : LabelHtml.Forms.Plugin.Abstractions.HtmlLabel
    {
    }
}

namespace HtmlLabel.Plugin.Forms
{
    public class HtmlLabel : LabelHtml.Forms.Plugin.Abstractions.HtmlLabel
    {
    }
}
