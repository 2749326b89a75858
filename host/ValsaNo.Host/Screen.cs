// The renderer's part of the host: prints the page on screen as plain text and finds what a finger would touch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Services;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms;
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
            foreach (string line in Rows(page).Select(Line).Where(l => !string.IsNullOrWhiteSpace(l) && l != "- ")) text.AppendLine(line);
            return text.ToString();
        }

        // Each row is a line of the dump: a list row or cell is one line, any other text is its own line.
        public static IEnumerable<Element> Rows(Element root)
        {
            foreach (Element child in root.LogicalChildren.ToList())
            {
                if (child is VisualElement v && !v.IsVisible) continue;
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
            foreach (Element child in e.LogicalChildren.ToList())
            {
                if (child is VisualElement v && !v.IsVisible) continue;
                foreach (string t in Texts(child)) yield return t;
            }
        }

        static string Own(Element e)
        {
            switch (e)
            {
                case Label l: return (l.Text ?? l.FormattedText?.ToString())?.Trim();
                case Button b: return $"[{b.Text}]";
                case Entry en: return $"<{en.Placeholder}: {(en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text)}>";
                case Editor ed: return $"<{ed.Text}>";
                case Switch s: return s.IsToggled ? "(on)" : "(off)";
                default: return null;
            }
        }

        // The first visible element, row first, whose text holds the given words.
        public static Element Find(string words, Element root = null)
        {
            root = root ?? Current;
            foreach (Element child in root.LogicalChildren.ToList())
            {
                if (child is VisualElement v && !v.IsVisible) continue;
                if (Texts(child).Any(t => t != null && t.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0))
                    return Find(words, child) ?? child;
            }
            return null;
        }

        // Touches the element that shows the words, as a finger would.
        public static bool Tap(string words)
        {
            Element target = Find(words);
            for (Element e = target; e != null; e = e.Parent)
            {
                switch (e)
                {
                    case Button b: b.SendClicked(); return true;
                    case ImageButton ib: ib.SendClicked(); return true;
                    case Switch s: s.IsToggled = !s.IsToggled; return true;
                    case Cell c when c.Parent is ListView lv: lv.SendItemTapped(c.BindingContext); return true;
                    case View row when row.Parent is SfListView sf && row.BindingContext is GroupResult group: sf.TapGroupHeader(group); return true;
                    case View row when row.Parent is SfListView sf: sf.TapItem(row.BindingContext); return true;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                        return true;
                }
            }
            return false;
        }

        // Types into the entry whose placeholder holds the words, or the n-th entry on screen (from 1).
        public static bool Type(string placeholder, string text)
        {
            var entries = All(Current).OfType<InputView>().Where(i => i.IsVisible).ToList();
            InputView entry = int.TryParse(placeholder, out int n) ? entries.ElementAtOrDefault(n - 1)
                : entries.FirstOrDefault(i => (i as Entry)?.Placeholder?.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase) >= 0);
            if (entry == null) return false;
            entry.Text = text;
            return true;
        }

        public static IEnumerable<Element> All(Element root) => root.LogicalChildren.ToList().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
