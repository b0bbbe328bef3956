using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Crowd.Alerting.Controls
{
    /// <summary>
    /// SVG icon. The picture comes from an SVG embedded in the app (ResourceId, e.g. "info.svg",
    /// embedded as Crowd.Alerting.Images.info.svg) or from a server address (SourceFileUri).
    /// ColorSVG tints the embedded picture and a BadgeNumber above zero is drawn as a red badge in
    /// its top right corner.
    /// </summary>
    public class IconSVG : Image
    {
        const string ResourcePrefix = "Crowd.Alerting.Images.";

        public static readonly BindableProperty ResourceIdProperty = BindableProperty.Create(
            nameof(ResourceId), typeof(string), typeof(IconSVG), null, propertyChanged: Redraw);

        public static readonly BindableProperty ColorSVGProperty = BindableProperty.Create(
            nameof(ColorSVG), typeof(Color), typeof(IconSVG), Color.Default, propertyChanged: Redraw);

        public static readonly BindableProperty SourceFileUriProperty = BindableProperty.Create(
            nameof(SourceFileUri), typeof(string), typeof(IconSVG), null, propertyChanged: Redraw);

        public static readonly BindableProperty BadgeNumberProperty = BindableProperty.Create(
            nameof(BadgeNumber), typeof(int), typeof(IconSVG), 0, propertyChanged: Redraw);

        public string ResourceId
        {
            get { return (string)GetValue(ResourceIdProperty); }
            set { SetValue(ResourceIdProperty, value); }
        }

        public Color ColorSVG
        {
            get { return (Color)GetValue(ColorSVGProperty); }
            set { SetValue(ColorSVGProperty, value); }
        }

        public string SourceFileUri
        {
            get { return (string)GetValue(SourceFileUriProperty); }
            set { SetValue(SourceFileUriProperty, value); }
        }

        public int BadgeNumber
        {
            get { return (int)GetValue(BadgeNumberProperty); }
            set { SetValue(BadgeNumberProperty, value); }
        }

        /// <summary>
        /// The SVG text shown, after tint and badge; null when there is no embedded picture.
        /// </summary>
        public string SvgContent { get; private set; }

        public IconSVG()
        {
            Aspect = Aspect.AspectFit;
        }

        static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((IconSVG)bindable).Redraw();
        }

        void Redraw()
        {
            SvgContent = null;
            if (!string.IsNullOrEmpty(ResourceId))
            {
                using (var stream = typeof(IconSVG).Assembly.GetManifestResourceStream(ResourcePrefix + ResourceId))
                {
                    // An icon the app does not ship (a name sent by the server) shows nothing.
                    if (stream != null)
                    {
                        var svg = XDocument.Load(stream);
                        Tint(svg.Root);
                        AddBadge(svg.Root);
                        SvgContent = svg.ToString(SaveOptions.DisableFormatting);
                    }
                }
            }

            if (SvgContent != null)
            {
                var bytes = Encoding.UTF8.GetBytes(SvgContent);
                Source = ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            else if (!string.IsNullOrEmpty(SourceFileUri) && Uri.TryCreate(SourceFileUri, UriKind.Absolute, out var uri))
            {
                Source = ImageSource.FromUri(uri);
            }
            else
            {
                Source = null;
            }
        }

        void Tint(XElement root)
        {
            if (ColorSVG == Color.Default)
                return;
            var color = Hex(ColorSVG);
            root.SetAttributeValue("fill", color);
            foreach (var element in root.Descendants())
            {
                foreach (var name in new[] { "fill", "stroke" })
                {
                    var attribute = element.Attribute(name);
                    if (attribute != null && attribute.Value != "none")
                        attribute.Value = color;
                }
            }
        }

        void AddBadge(XElement root)
        {
            if (BadgeNumber <= 0)
                return;
            var box = ViewBox(root);
            var radius = Math.Min(box[2], box[3]) * 0.3;
            var cx = box[0] + box[2] - radius;
            var cy = box[1] + radius;
            var ns = root.Name.Namespace;
            root.Add(new XElement(ns + "circle",
                new XAttribute("cx", cx), new XAttribute("cy", cy), new XAttribute("r", radius),
                new XAttribute("fill", "#FF0000")));
            root.Add(new XElement(ns + "text",
                new XAttribute("x", cx), new XAttribute("y", cy + radius * 0.4),
                new XAttribute("font-size", radius * 1.2), new XAttribute("text-anchor", "middle"),
                new XAttribute("fill", "#FFFFFF"),
                BadgeNumber.ToString()));
        }

        static double[] ViewBox(XElement root)
        {
            var viewBox = (string)root.Attribute("viewBox");
            if (viewBox != null)
            {
                var parts = viewBox.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (parts.Length == 4)
                    return parts;
            }
            return new[] { 0, 0, Length(root, "width"), Length(root, "height") };
        }

        static double Length(XElement root, string name)
        {
            var text = new string(((string)root.Attribute(name) ?? "24").TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : 24;
        }

        static string Hex(Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
