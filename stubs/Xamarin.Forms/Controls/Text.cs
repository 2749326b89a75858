// Stand-in for Xamarin.Forms: text controls (Label, Span, FormattedString, Button, ImageButton, Switch, Entry, Editor).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = Bp.Create<Label, string>(nameof(Text));
        /// <summary>
        /// In this stub, setting FormattedText leaves Text unchanged, and setting Text leaves
        /// FormattedText unchanged; in Xamarin.Forms a non-null value of either one clears the
        /// other.
        /// </summary>
        public static readonly BindableProperty FormattedTextProperty = Bp.Create<Label, FormattedString>(nameof(FormattedText), changed: (l, o, n) =>
        {
            if (o is FormattedString of) of.Parent = null;
            if (n is FormattedString nf) nf.Parent = l;
        });
        public static readonly BindableProperty TextColorProperty = Bp.Create<Label, Color>(nameof(TextColor), Color.Default);
        /// <summary>
        /// The default font size is a fixed 14 here; Xamarin.Forms works it out from the platform's
        /// default named size. The same holds for the Button and InputView font sizes.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = Bp.Create<Label, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = Bp.Create<Label, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = Bp.Create<Label, string>(nameof(FontFamily));
        public static readonly BindableProperty LineBreakModeProperty = Bp.Create<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Create<Label, TextAlignment>(nameof(HorizontalTextAlignment));
        public static readonly BindableProperty VerticalTextAlignmentProperty = Bp.Create<Label, TextAlignment>(nameof(VerticalTextAlignment));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
    }

    [ContentProperty(nameof(Text))]
    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = Bp.Create<Span, string>(nameof(Text), "");

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        public FormattedString()
        {
            Spans.CollectionChanged += (s, e) =>
            {
                foreach (var sp in e.OldItems?.OfType<Span>() ?? Enumerable.Empty<Span>()) sp.Parent = null;
                foreach (var sp in e.NewItems?.OfType<Span>() ?? Enumerable.Empty<Span>()) sp.Parent = this;
                OnPropertyChanged(nameof(Spans));
            };
        }

        public ObservableCollection<Span> Spans { get; } = new ObservableCollection<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
        public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
        public static explicit operator string(FormattedString formatted) => formatted?.ToString();
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = Bp.Create<Button, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Bp.Create<Button, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp.Create<Button, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontAttributesProperty = Bp.Create<Button, FontAttributes>(nameof(FontAttributes));
        public static readonly BindableProperty FontFamilyProperty = Bp.Create<Button, string>(nameof(FontFamily));
        public static readonly BindableProperty BorderColorProperty = Bp.Create<Button, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty CommandProperty = Bp.Create<Button, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp.Create<Button, object>(nameof(CommandParameter));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked, Pressed, Released;

        // What a finger does: press, release, click (the click runs the command when it can execute).
        public void SendClicked()
        {
            if (!IsEnabled) return;
            // Here Clicked is raised before the command, and CanExecute is checked at click time;
            // in Xamarin.Forms the command runs first, then Clicked, because a command whose
            // CanExecute is false has already disabled the button.
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
        /// <summary>
        /// SendPressed and SendReleased only raise their events; Xamarin.Forms also sets the
        /// button's IsPressed, which this Button lacks.
        /// </summary>
        public void SendPressed() { if (IsEnabled) Pressed?.Invoke(this, EventArgs.Empty); }
        public void SendReleased() { if (IsEnabled) Released?.Invoke(this, EventArgs.Empty); }
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = Bp.Create<ImageButton, ImageSource>(nameof(Source));
        public static readonly BindableProperty AspectProperty = Bp.Create<ImageButton, Aspect>(nameof(Aspect));
        public static readonly BindableProperty PaddingProperty = Bp.Create<ImageButton, Thickness>(nameof(Padding));
        public static readonly BindableProperty CommandProperty = Bp.Create<ImageButton, ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = Bp.Create<ImageButton, object>(nameof(CommandParameter));

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled) return;
            // The same order as Button applies: Clicked comes before the command, unlike in
            // Xamarin.Forms.
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = Bp.Create<Switch, bool>(nameof(IsToggled), false, BindingMode.TwoWay,
            (s, o, n) => s.Toggled?.Invoke(s, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = Bp.Create<Switch, Color>(nameof(OnColor), Color.Default);

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Plain { get; } = new Keyboard(nameof(Plain));
        public static Keyboard Chat { get; } = new Keyboard(nameof(Chat));
        public static Keyboard Email { get; } = new Keyboard(nameof(Email));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));
        public static Keyboard Telephone { get; } = new Keyboard(nameof(Telephone));
        public static Keyboard Text { get; } = new Keyboard(nameof(Text));
        public static Keyboard Url { get; } = new Keyboard(nameof(Url));
        public override string ToString() => _name;
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = Bp.Create<InputView, string>(nameof(Text), null, BindingMode.TwoWay,
            (v, o, n) => v.TextChanged?.Invoke(v, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = Bp.Create<InputView, string>(nameof(Placeholder));
        public static readonly BindableProperty PlaceholderColorProperty = Bp.Create<InputView, Color>(nameof(PlaceholderColor), Color.Default);
        public static readonly BindableProperty TextColorProperty = Bp.Create<InputView, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Bp.Create<InputView, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty FontFamilyProperty = Bp.Create<InputView, string>(nameof(FontFamily));
        public static readonly BindableProperty KeyboardProperty = Bp.Create<InputView, Keyboard>(nameof(Keyboard), Keyboard.Default);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;

        // What the keyboard's return key does.
        public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Entry here has no ReturnCommand, so SendCompleted only raises Completed; in Xamarin.Forms
    /// the return key also runs ReturnCommand when it can execute.
    /// </summary>
    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = Bp.Create<Entry, bool>(nameof(IsPassword));
        public static readonly BindableProperty IsTextPredictionEnabledProperty = Bp.Create<Entry, bool>(nameof(IsTextPredictionEnabled), true);

        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
    }

    public class Editor : InputView { }
}
