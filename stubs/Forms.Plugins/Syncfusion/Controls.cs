// Stand-in for Syncfusion.Licensing, Syncfusion.Core.XForms (SfTextInputLayout), Syncfusion.SfMaskedEdit.XForms
// (SfMaskedEdit, applying its Mask to the value), Syncfusion.SfNavigationDrawer.XForms (SfNavigationDrawer) and
// Syncfusion.SfProgressBar.XForms. Controls keep their properties and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        // The key last registered; it is kept, never validated.
        public static string RegisteredLicenseKey { get; private set; }
        public static void RegisterLicense(string licenseKey) => RegisteredLicenseKey = licenseKey;
    }
}

namespace Syncfusion.XForms.TextInputLayout
{
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : View
    {
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
            propertyChanged: (b, o, n) => { if (o is View ov && ov.Parent == b) ov.Parent = null; if (n is View nv) nv.Parent = (Element)b; });
        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), string.Empty);
        public static readonly BindableProperty HasErrorProperty = BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), string.Empty);
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty = BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public string Hint { get => (string)GetValue(HintProperty); set => SetValue(HintProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public bool EnablePasswordVisibilityToggle { get => (bool)GetValue(EnablePasswordVisibilityToggleProperty); set => SetValue(EnablePasswordVisibilityToggleProperty, value); }

        public override IEnumerable<Element> LogicalChildren => InputView == null ? Enumerable.Empty<Element>() : new Element[] { InputView };
    }
}

namespace Syncfusion.XForms.MaskedEdit
{
    public enum MaskFormat { ExcludePromptAndLiterals, IncludePrompt, IncludeLiterals, IncludePromptAndLiterals }

    public class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(object value, bool complete) { Value = value; IsMaskCompleted = complete; }
        public object Value { get; }
        public bool IsMaskCompleted { get; }
    }

    // Mask characters: 0 digit, 9 optional digit, L letter, ? optional letter, A letter or digit, a optional one,
    // \ escapes the next character; everything else is a literal shown as is.
    public class SfMaskedEdit : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay,
            coerceValue: (b, v) => ((SfMaskedEdit)b).ApplyMask(v),
            propertyChanged: (b, o, n) => { var m = (SfMaskedEdit)b; m.ValueChanged?.Invoke(m, new ValueChangedEventArgs(n, m.IsMaskCompleted)); });
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(SfMaskedEdit), null);
        public static readonly BindableProperty ValueMaskFormatProperty = BindableProperty.Create(nameof(ValueMaskFormat), typeof(MaskFormat), typeof(SfMaskedEdit), MaskFormat.ExcludePromptAndLiterals);
        public static readonly BindableProperty PromptCharProperty = BindableProperty.Create(nameof(PromptChar), typeof(char), typeof(SfMaskedEdit), '_');
        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(nameof(Watermark), typeof(string), typeof(SfMaskedEdit), null);

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public MaskFormat ValueMaskFormat { get => (MaskFormat)GetValue(ValueMaskFormatProperty); set => SetValue(ValueMaskFormatProperty, value); }
        public char PromptChar { get => (char)GetValue(PromptCharProperty); set => SetValue(PromptCharProperty, value); }
        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
        public bool IsMaskCompleted { get; private set; }

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Only the six mask characters 0, 9, L, ?, A and a are read as slots here. Any other
        /// character is treated as a literal that input must match or skip over. Masks that use the
        /// library's further mask characters therefore behave differently in this stub. Example:
        /// mask "00-00" with value "1234" fills the four digit slots, and with IncludeLiterals the
        /// result is "12-34".
        /// </summary>
        object ApplyMask(object value)
        {
            var mask = Mask;
            if (string.IsNullOrEmpty(mask) || value == null) { IsMaskCompleted = value != null; return value; }
            var slots = new List<(char ch, bool literal)>();
            for (int i = 0; i < mask.Length; i++)
                slots.Add(mask[i] == '\\' && i + 1 < mask.Length ? (mask[++i], true) : (mask[i], "09L?Aa".IndexOf(mask[i]) < 0));
            string input = value.ToString();
            var filled = new char?[slots.Count];
            int s = 0;
            foreach (char c in input)
            {
                while (s < slots.Count && slots[s].literal && slots[s].ch != c) s++;
                if (s >= slots.Count) break;
                if (slots[s].literal) { s++; continue; }
                if (Accepts(slots[s].ch, c)) filled[s++] = c;
            }
            IsMaskCompleted = slots.Select((sl, i) => sl.literal || "9?a".IndexOf(sl.ch) >= 0 || filled[i] != null).All(x => x);
            var fmt = ValueMaskFormat;
            bool literals = fmt == MaskFormat.IncludeLiterals || fmt == MaskFormat.IncludePromptAndLiterals;
            bool prompt = fmt == MaskFormat.IncludePrompt || fmt == MaskFormat.IncludePromptAndLiterals;
            int last = Array.FindLastIndex(filled, f => f != null);
            var sb = new StringBuilder();
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].literal) { if (literals && (prompt || i < last)) sb.Append(slots[i].ch); }
                else if (filled[i] != null) sb.Append(filled[i].Value);
                else if (prompt) sb.Append(PromptChar);
            }
            return sb.ToString();
        }

        static bool Accepts(char m, char c) => m == '0' || m == '9' ? char.IsDigit(c) : m == 'L' || m == '?' ? char.IsLetter(c) : char.IsLetterOrDigit(c);
    }
}

namespace Syncfusion.SfMaskedEdit.XForms
{
    static class MaskedEditNamespace { }
}

namespace Syncfusion.XForms.ProgressBar
{
    /// <summary>
    /// This namespace holds no controls in this stub, whereas the library's namespace of this name
    /// provides its linear and circular progress bar controls.
    /// </summary>
    static class ProgressBarNamespace { }
}

namespace Syncfusion.SfNavigationDrawer.XForms
{
    public enum Position { Left, Right, Top, Bottom }

    public class CancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class SecondaryDrawerSettings : BindableObject
    {
        public double DrawerWidth { get; set; } = 200;
        public double TouchThreshold { get; set; } = 0;
        public Position Position { get; set; } = Position.Right;
        public View DrawerContentView { get; set; }
    }

    public class SfNavigationDrawer : View
    {
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfNavigationDrawer), false, BindingMode.TwoWay,
            coerceValue: (b, v) => ((SfNavigationDrawer)b).AllowChange((bool)v));
        public static readonly BindableProperty ContentViewProperty = BindableProperty.Create(nameof(ContentView), typeof(View), typeof(SfNavigationDrawer), null, propertyChanged: Adopt);
        public static readonly BindableProperty DrawerContentViewProperty = BindableProperty.Create(nameof(DrawerContentView), typeof(View), typeof(SfNavigationDrawer), null, propertyChanged: Adopt);
        public static readonly BindableProperty SecondaryDrawerSettingsProperty = BindableProperty.Create(nameof(SecondaryDrawerSettings), typeof(SecondaryDrawerSettings), typeof(SfNavigationDrawer), null,
            propertyChanged: (b, o, n) => { if (n is SecondaryDrawerSettings s && s.DrawerContentView != null) s.DrawerContentView.Parent = (Element)b; },
            defaultValueCreator: b => new SecondaryDrawerSettings());

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public View ContentView { get => (View)GetValue(ContentViewProperty); set => SetValue(ContentViewProperty, value); }
        public View DrawerContentView { get => (View)GetValue(DrawerContentViewProperty); set => SetValue(DrawerContentViewProperty, value); }
        public SecondaryDrawerSettings SecondaryDrawerSettings { get => (SecondaryDrawerSettings)GetValue(SecondaryDrawerSettingsProperty); set => SetValue(SecondaryDrawerSettingsProperty, value); }
        public Position Position { get; set; } = Position.Left;
        public double DrawerWidth { get; set; } = 200;
        public double TouchThreshold { get; set; } = 0;

        // Raised before the drawer opens / closes; setting Cancel keeps it as it is.
        public event EventHandler<CancelEventArgs> Opening;
        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>
        /// The drawer opens or closes at once here. The library slides it over time.
        /// </summary>
        public void ToggleDrawer() => IsOpen = !IsOpen;

        // Content first, then the drawers (a host shows the drawer only while IsOpen).
        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                var secondary = SecondaryDrawerSettings?.DrawerContentView;
                if (secondary != null && secondary.Parent != this) secondary.Parent = this;
                return new Element[] { ContentView, DrawerContentView, secondary }.Where(e => e != null);
            }
        }

        bool AllowChange(bool open)
        {
            if (open == IsOpen) return open;
            var args = new CancelEventArgs();
            (open ? Opening : Closing)?.Invoke(this, args);
            return args.Cancel ? IsOpen : open;
        }

        static void Adopt(BindableObject b, object o, object n)
        {
            if (o is View ov && ov.Parent == b) ov.Parent = null;
            if (n is View nv) nv.Parent = (Element)b;
        }
    }
}
