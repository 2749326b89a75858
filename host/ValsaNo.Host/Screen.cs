// The renderer's part of the host: prints the page on screen as plain text and finds what a finger would touch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace ValsaNo.Host
{
    public static class Screen
    {
        // The page a person sees: the top popup, else the top modal, else the shown page of the main page.
        public static Page Current
        {
            get
            {
                Page page = (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Application.Current.CurrentPage;
                while (true)
                {
                    if (page is MasterDetailPage md) page = md.IsPresented ? md.Master : md.Detail;
                    else if (page is NavigationPage nav) page = nav.CurrentPage;
                    else return page;
                }
            }
        }

        public static string Dump()
        {
            var text = new StringBuilder();
            Page page = Current;
            if (page == null) return "(nothing on screen)";
            text.AppendLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ==");
            if (page.ToolbarItems.Any()) text.AppendLine(string.Join(" ", page.ToolbarItems.Select(t => $"[{Name(t)}]")));
            foreach (string line in Rows(page).Select(Line).Where(l => !string.IsNullOrWhiteSpace(l) && l != "- ")) text.AppendLine(line);
            return text.ToString();
        }

        // Each row is a line of the dump: a list row or cell is one line, any other text is its own line.
        public static IEnumerable<Element> Rows(Element root)
        {
            foreach (Element child in Children(root))
            {
                if (Hidden(child)) continue;
                if (child is Cell || root is SfListView || !string.IsNullOrEmpty(Own(child))) yield return child;
                else foreach (Element e in Rows(child)) yield return e;
            }
        }

        public static string Line(Element row)
        {
            string own = Own(row);
            if (!string.IsNullOrEmpty(own)) return own;
            return "- " + string.Join(" | ", Texts(row).Where(t => !string.IsNullOrWhiteSpace(t)));
        }

        static IEnumerable<string> Texts(Element e)
        {
            string own = Own(e);
            if (own != null) yield return own;
            foreach (Element child in Children(e))
            {
                if (Hidden(child)) continue;
                foreach (string t in Texts(child)) yield return t;
            }
        }

        static string Own(Element e)
        {
            switch (e)
            {
                case Label l: return (l.Text ?? l.FormattedText?.ToString())?.Trim();
                case Button b: return $"[{b.Text}]";
                case ImageButton ib: return $"[{(ib.Source as FileImageSource)?.File}]";
                case Xamarin.Forms.GoogleMaps.Map map: return string.Join("\n", map.Pins.Select(p => $"(pin) {p.Label}"));
                case Entry en: return $"<{en.Placeholder}: {(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}>{Error(en)}";
                case SfMaskedEdit m: return $"<{m.Watermark}: {m.Value}>{Error(m)}";
                case Editor ed: return $"<{ed.Text}>";
                case Switch s: return s.IsToggled ? "(on)" : "(off)";
                case WebView w when w.Source is HtmlWebViewSource h: return Regex.Replace(Regex.Match(h.Html ?? "", "<body>(.*)</body>", RegexOptions.Singleline).Groups[1].Value, @"(?:<[^>]+>|\s)+", " ").Trim();
                default: return null;
            }
        }

        // An input layout shows its error text under the input it holds.
        static string Error(View input) => input.Parent is SfTextInputLayout l && l.HasError ? " " + l.ErrorText : "";

        // The first visible element, row first, whose text holds the given words.
        public static Element Find(string words, Element root = null)
        {
            root = root ?? Current;
            foreach (Element child in Children(root))
            {
                if (Hidden(child)) continue;
                if (Texts(child).Any(t => t != null && t.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0))
                    return Find(words, child) ?? child;
            }
            return null;
        }

        // Touches the element that shows the words, as a finger would.
        public static bool Tap(string words)
        {
            Element target = Find(words);
            ToolbarItem tool = Current.ToolbarItems.FirstOrDefault(t => Name(t)?.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0);
            if (tool != null && (target == null || string.Equals(tool.Text, words, StringComparison.OrdinalIgnoreCase))) { tool.Activate(); return true; }
            for (Element e = target; e != null; e = e.Parent)
            {
                switch (e)
                {
                    case Button b: b.SendClicked(); return true;
                    case ImageButton ib: ib.SendClicked(); return true;
                    case Xamarin.Forms.GoogleMaps.Map map when map.Pins.FirstOrDefault(p => p.Label?.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0) is var pin && pin != null:
                        map.SendPinClicked(pin); map.SendInfoWindowClicked(pin); return true;   // the pin, then its info window
                    case Switch s: s.IsToggled = !s.IsToggled; return true;
                    case Cell c when c.Parent is ListView lv: lv.SendItemTapped(c.BindingContext); return true;
                    case View row when row.Parent is SfListView sf && row.BindingContext is GroupResult group: sf.TapGroupHeader(group); return true;
                    case View row when row.Parent is SfListView sf: sf.TapItem(row.BindingContext); return true;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        return true;
                    case InputView input: input.Focus(); return true;
                }
            }
            return false;
        }

        // Types into the entry whose placeholder holds the words, or the n-th entry on screen (from 1).
        public static bool Type(string placeholder, string text)
        {
            var entries = All(Current).OfType<View>().Where(i => (i is InputView || i is SfMaskedEdit) && i.IsVisible).ToList();
            View entry = int.TryParse(placeholder, out int n) ? entries.ElementAtOrDefault(n - 1)
                : entries.FirstOrDefault(i => ((i as Entry)?.Placeholder ?? (i as SfMaskedEdit)?.Watermark)?.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) >= 0);
            if (entry == null) return false;
            if (entry is SfMaskedEdit masked) masked.Value = text; else ((InputView)entry).Text = text;
            return true;
        }

        // Not shown: an invisible view, a closed drawer, or the content an open drawer covers.
        static bool Hidden(Element e) => e is VisualElement v && !v.IsVisible || e.Parent is SfNavigationDrawer d && d.IsOpen == (e == d.ContentView);

        // A toolbar item shows its text, or else its icon.
        static string Name(ToolbarItem t) => string.IsNullOrEmpty(t.Text) ? (t.IconImageSource as FileImageSource)?.File : t.Text;

        // Holds a finger on the button that shows the words for the given time, then lifts it.
        public static bool Hold(string words, int ms)
        {
            if (!(Find(words) is Button b)) return false;
            b.SendPressed();
            System.Threading.Thread.Sleep(ms);
            b.SendReleased();
            b.SendClicked();
            return true;
        }

        // The app changes its lists from background work while the screen is read: copy the children again then.
        static List<Element> Children(Element e)
        {
            for (int i = 0; ; i++)
                try { return e.LogicalChildren.ToList(); }
                catch (InvalidOperationException) when (i < 20) { System.Threading.Thread.Sleep(10); }
        }

        public static IEnumerable<Element> All(Element root) => Children(root).SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
