// Part of the phone stand-in (stubs/Phone): prints the current screen of the running app as text and
// keeps the numbered things on it that a command can use (tap, type, pick).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Stubs.Phone
{
    public class ScreenText
    {
        readonly StringBuilder sb = new StringBuilder();
        public List<object> Targets { get; } = new List<object>();

        public static Page CurrentPage(Application app)
        {
            var root = app?.MainPage;
            if (root == null) return null;
            var modal = root.Navigation.ModalStack.LastOrDefault();
            return Visible(modal ?? root);
        }

        static Page Visible(Page page)
        {
            switch (page)
            {
                case NavigationPage nav: return nav.CurrentPage == null ? nav : Visible(nav.CurrentPage);
                case FlyoutPage flyout: return flyout.IsPresented ? flyout.Flyout : Visible(flyout.Detail);
                case TabbedPage tabs: return tabs.CurrentPage == null ? tabs : Visible(tabs.CurrentPage);
                default: return page;
            }
        }

        public string Render(Application app)
        {
            sb.Clear();
            Targets.Clear();
            var root = app?.MainPage;
            if (root == null) return "(no screen)";
            var stack = root.Navigation.NavigationStack.Select(p => p.GetType().Name).ToList();
            var modals = root.Navigation.ModalStack.Select(p => Visible(p).GetType().Name).ToList();
            var page = CurrentPage(app);
            sb.Append("== ").Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title)) sb.Append(" \"").Append(page.Title).Append('"');
            sb.Append(" ==");
            if (stack.Count > 1) sb.Append("  nav: ").Append(string.Join(" > ", stack));
            if (modals.Count > 0) sb.Append("  modal: ").Append(string.Join(" > ", modals));
            sb.AppendLine();
            if (page is TabbedPage tabbed)
                foreach (var child in tabbed.Children) Line(1, $"tab \"{child.Title}\"", child);
            Walk(page, 0);
            return sb.ToString();
        }

        void Line(int depth, string text, object target = null)
        {
            sb.Append(new string(' ', depth * 2));
            if (target != null)
            {
                Targets.Add(target);
                sb.Append('[').Append(Targets.Count).Append("] ");
            }
            sb.AppendLine(text);
        }

        static string Clean(string s) => (s ?? "").Replace("\r", " ").Replace("\n", " ").Trim();

        static bool Tappable(View v) =>
            v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        void Walk(Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText != null
                        ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                        : label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        Line(depth, Clean(text), Tappable(label) ? label : null);
                    return;
                case Entry entry:
                    Line(depth, $"entry \"{Clean(entry.Placeholder)}\": {Clean(entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text)}", entry);
                    return;
                case Editor editor:
                    Line(depth, $"editor \"{Clean(editor.Placeholder)}\": {Clean(editor.Text)}", editor);
                    return;
                case SearchBar search:
                    Line(depth, $"search \"{Clean(search.Placeholder)}\": {Clean(search.Text)}", search);
                    return;
                case Button button:
                    if (button.IsEnabled) Line(depth, $"button \"{Clean(button.Text)}\"", button);
                    else Line(depth, $"button \"{Clean(button.Text)}\" (disabled)");
                    return;
                case Picker picker:
                    var items = picker.Items?.Count > 0 ? picker.Items.Cast<object>().ToList()
                        : picker.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    Line(depth, $"picker \"{Clean(picker.Title)}\": {Clean(picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? Display(picker, items[picker.SelectedIndex]) : "")} ({items.Count} items)", picker);
                    return;
                case Switch sw:
                    Line(depth, $"switch {(sw.IsToggled ? "on" : "off")}", sw);
                    return;
                case CheckBox cb:
                    Line(depth, $"checkbox {(cb.IsChecked ? "on" : "off")}", cb);
                    return;
                case ListView list:
                    Rows(list.ItemsSource, list.ItemTemplate, list, depth);
                    return;
                case ItemsView itemsView:
                    Rows(itemsView.ItemsSource, itemsView.ItemTemplate, itemsView, depth);
                    return;
                case ImageButton imageButton:
                    // A picture button (a flag, an icon): named by what its item describes, if anything.
                    var shown = imageButton.BindingContext?.GetType().GetProperty("Description")?.GetValue(imageButton.BindingContext) as string;
                    Line(depth, "image button" + (string.IsNullOrEmpty(shown) ? "" : $" \"{Clean(shown)}\""), imageButton);
                    return;
                case Image _:
                    if (Tappable((View)e))
                    {
                        // An icon says which one it is and shows its badge count, as the user sees them.
                        var icon = e.GetType().GetProperty("ResourceId")?.GetValue(e) as string;
                        var badge = e.GetType().GetProperty("BadgeNumber")?.GetValue(e) as int? ?? 0;
                        Line(depth, "image" + (icon != null ? $" \"{icon}\"" : "") + (badge > 0 ? $" ({badge})" : ""), e);
                    }
                    else if (((Image)e).Source is UriImageSource web)
                        Line(depth, $"image \"{web.Uri}\""); // a picture from the server (a role badge, a photo)
                    return;
            }
            // A tappable layout holding only an icon (a delete bin, say) is tapped as that icon.
            if (e is Layout && Tappable((View)e) && Texts(e).Count == 0 && Children(e).OfType<Image>().FirstOrDefault() is Image icon1)
            {
                Line(depth, $"tap image \"{(icon1.Source as FileImageSource)?.File}\"", (View)e);
                return;
            }
            // A tappable layout holding things tapped on their own (a menu on a dimmed background): both can be tapped.
            if (e is Layout && Tappable((View)e) && Children(e).Any(HasTappable))
            {
                Line(depth, "tap background", (View)e);
                foreach (var child in Children(e))
                    Walk(child, depth + 1);
                return;
            }
            if (e is View v && Tappable(v) && !(e is Layout && Texts(e).Count == 0))
            {
                Line(depth, $"tap \"{string.Join(" ", Texts(e))}\"", v);
                return;
            }
            if (e.GetType().Name == "CustomMap" || e.GetType().FullName == "Xamarin.Forms.Maps.Map")
                Pins(e, depth);
            foreach (var child in Children(e))
                Walk(child, depth + 1);
        }

        void Pins(Element map, int depth)
        {
            var pins = map.GetType().GetProperty("Pins")?.GetValue(map) as IEnumerable;
            if (pins == null) return;
            foreach (var pin in pins)
            {
                var t = pin.GetType();
                var pos = t.GetProperty("Position")?.GetValue(pin);
                var lat = pos?.GetType().GetProperty("Latitude")?.GetValue(pos);
                var lon = pos?.GetType().GetProperty("Longitude")?.GetValue(pos);
                Line(depth + 1, $"pin \"{Clean(t.GetProperty("Label")?.GetValue(pin) as string)}\" ({lat:0.#####}, {lon:0.#####})", new PinTarget(map, pin));
            }
        }

        static string Display(Picker picker, object item)
        {
            if (item == null) return "";
            if (item is string text) return text;
            if (picker.ItemDisplayBinding is Binding b && !string.IsNullOrEmpty(b.Path))
                return item.GetType().GetProperty(b.Path)?.GetValue(item)?.ToString() ?? "";
            return item.ToString();
        }

        static bool HasTappable(Element e) =>
            (!(e is VisualElement ve) || ve.IsVisible) && ((e is View v && Tappable(v)) || Children(e).Any(HasTappable));

        static List<string> Texts(Element e)
        {
            var result = new List<string>();
            if (e is VisualElement ve && !ve.IsVisible) return result;
            if (e is Label l)
            {
                var t = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                if (!string.IsNullOrWhiteSpace(t)) result.Add(Clean(t));
            }
            else if (e is Button b && !string.IsNullOrWhiteSpace(b.Text)) result.Add(Clean(b.Text));
            foreach (var c in Children(e)) result.AddRange(Texts(c));
            return result;
        }

        static IEnumerable<Element> Children(Element e)
        {
            switch (e)
            {
                case ContentPage page: return page.Content == null ? Enumerable.Empty<Element>() : new[] { page.Content };
                case ScrollView scroll: return scroll.Content == null ? Enumerable.Empty<Element>() : new[] { scroll.Content };
                case ContentView cv: return cv.Content == null ? Enumerable.Empty<Element>() : new[] { (Element)cv.Content };
                default: return ((IElementController)e).LogicalChildren.ToList();
            }
        }

        /// <summary>List rows: each item built from the template, as the platform would when it shows it.</summary>
        void Rows(IEnumerable source, DataTemplate template, View owner, int depth)
        {
            if (source == null) return;
            int index = 0;
            foreach (var item in source)
            {
                var view = Realize(template, item, owner);
                var texts = view == null ? new List<string> { item?.ToString() } : Texts(view);
                Line(depth + 1, $"row \"{string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)))}\"", new Row(owner, item, index, view));
                index++;
            }
        }

        public static Element Realize(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            if (content is ViewCell cell)
            {
                cell.BindingContext = item;
                cell.Parent = container as Element;
                return cell.View;
            }
            if (content is Cell textCell)
            {
                textCell.BindingContext = item;
                var lbl = new StackLayout();
                if (textCell is TextCell tc) lbl.Children.Add(new Label { Text = tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " " + tc.Detail) });
                return lbl;
            }
            if (content is View v)
            {
                v.BindingContext = item;
                v.Parent = container as Element;
                return v;
            }
            return null;
        }
    }

    /// <summary>A map pin on screen: tapping it clicks the pin on its map.</summary>
    public class PinTarget
    {
        public PinTarget(Element map, object pin) { Map = map; Pin = pin; }
        public Element Map { get; }
        public object Pin { get; }
    }

    /// <summary>A list row on screen: tapping it taps the item.</summary>
    public class Row
    {
        public Row(View owner, object item, int index, Element view) { Owner = owner; Item = item; Index = index; View = view; }
        public View Owner { get; }
        public object Item { get; }
        public int Index { get; }
        public Element View { get; }
    }
}
