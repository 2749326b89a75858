// Stand-in for Xamarin.Forms: NavigableElement, VisualElement, View, Layout, Layout<T> (headless: sizes are the requests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer { }

    public class NavigableElement : Element
    {
        INavigation _navigation;
        public INavigation Navigation => _navigation ?? (_navigation = new NavigationProxy(this));
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : NavigableElement, IResourcesProvider
    {
        static BindableProperty P<T>(string name, object def = null, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(VisualElement), def, propertyChanged: changed);

        public static readonly BindableProperty IsVisibleProperty = P<bool>(nameof(IsVisible), true);
        public static readonly BindableProperty IsEnabledProperty = P<bool>(nameof(IsEnabled), true);
        /// <summary>
        /// Opacity is stored as given in this stub; Xamarin.Forms clamps it to the range 0 to 1.
        /// </summary>
        public static readonly BindableProperty OpacityProperty = P<double>(nameof(Opacity), 1d);
        public static readonly BindableProperty BackgroundColorProperty = P<Color>(nameof(BackgroundColor), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = P<double>(nameof(WidthRequest), -1d, (b, o, n) => ((VisualElement)b).SizeRequestChanged());
        public static readonly BindableProperty HeightRequestProperty = P<double>(nameof(HeightRequest), -1d, (b, o, n) => ((VisualElement)b).SizeRequestChanged());
        public static readonly BindableProperty MinimumWidthRequestProperty = P<double>(nameof(MinimumWidthRequest), -1d);
        public static readonly BindableProperty ScaleProperty = P<double>(nameof(Scale), 1d);
        public static readonly BindableProperty RotationProperty = P<double>(nameof(Rotation));
        public static readonly BindableProperty RotationYProperty = P<double>(nameof(RotationY));
        public static readonly BindableProperty TranslationXProperty = P<double>(nameof(TranslationX));
        public static readonly BindableProperty TranslationYProperty = P<double>(nameof(TranslationY));
        public static readonly BindableProperty InputTransparentProperty = P<bool>(nameof(InputTransparent));
        public static readonly BindableProperty StyleProperty = P<Style>(nameof(Style), null, (b, o, n) => ((VisualElement)b).ApplyStyles());
        public static readonly BindableProperty TabIndexProperty = P<int>(nameof(TabIndex));
        /// <summary>
        /// IsFocused is an ordinary settable bindable property here. Xamarin.Forms exposes it
        /// read-only through a property key, so outside code cannot set it there.
        /// </summary>
        public static readonly BindableProperty IsFocusedProperty = P<bool>(nameof(IsFocused));

        Style _applied;
        double _x, _y, _width = -1, _height = -1;

        public VisualElement()
        {
            var behaviors = new ElementCollection<Behavior>();
            behaviors.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (Behavior b in e.OldItems) b.Detach(this);
                if (e.NewItems != null) foreach (Behavior b in e.NewItems) b.Attach(this);
            };
            Behaviors = behaviors;
        }

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double RotationY { get => (double)GetValue(RotationYProperty); set => SetValue(RotationYProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public int TabIndex { get => (int)GetValue(TabIndexProperty); set => SetValue(TabIndexProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public IList<Behavior> Behaviors { get; }

        // No renderer measures anything: the size is the request (or -1), the position what Layout() was given.
        public double X => _x;
        public double Y => _y;
        public double Width => _width;
        public double Height => _height;
        public Rectangle Bounds => new Rectangle(_x, _y, _width, _height);
        public event EventHandler SizeChanged;
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Setting WidthRequest or HeightRequest lays the element out at once at the requested size
        /// and keeps its position. In Xamarin.Forms a request only invalidates measurement, and the
        /// size comes from a later layout pass.
        /// </summary>
        void SizeRequestChanged() => Layout(new Rectangle(_x, _y, WidthRequest, HeightRequest));

        internal void Layout(Rectangle bounds)
        {
            bool sized = bounds.Width != _width || bounds.Height != _height;
            _x = bounds.X; _y = bounds.Y; _width = bounds.Width; _height = bounds.Height;
            if (sized) { OnSizeAllocated(_width, _height); SizeChanged?.Invoke(this, EventArgs.Empty); }
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        /// <summary>
        /// Focus succeeds here whenever the element is enabled and visible: it sets IsFocused and
        /// raises Focused synchronously. In Xamarin.Forms the request goes to the platform
        /// renderer, and with none attached Focus returns false.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            if (!IsEnabled || !IsVisible) return false;
            SetValue(IsFocusedProperty, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// Unfocus clears IsFocused and raises Unfocused directly, with no renderer taking part as
        /// it would in Xamarin.Forms.
        /// </summary>
        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValue(IsFocusedProperty, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        public bool IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources { get => OwnResources; set => OwnResources = value; }

        internal override void OnResourcesChanged()
        {
            base.OnResourcesChanged();
            ApplyStyles();
        }

        // The explicit Style, else the implicit style (keyed by the element's type, looked up the tree).
        void ApplyStyles()
        {
            // Only a style keyed by the element's exact type name is looked up. Xamarin.Forms also
            // tries the base types for styles with ApplyToDerivedTypes.
            var wanted = Style ?? (TryGetResource(GetType().FullName, out var o) ? o as Style : null);
            if (wanted == _applied) return;
            _applied?.Unapply(this);
            _applied = wanted;
            wanted?.Apply(this, wanted == Style ? ValuePriority.Style : ValuePriority.ImplicitStyle);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);

        public View()
        {
            var gestures = new ElementCollection<IGestureRecognizer>();
            gestures.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var g in e.OldItems.OfType<Element>()) if (g.Parent == this) g.Parent = null;
                if (e.NewItems != null) foreach (var g in e.NewItems.OfType<Element>()) g.Parent = this;
            };
            GestureRecognizers = gestures;
        }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        protected override void OnBindingContextChanged()
        {
            foreach (var g in GestureRecognizers.OfType<Element>()) SetInheritedBindingContext(g, BindingContext);
            base.OnBindingContextChanged();
        }
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
        public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);
        public static readonly BindableProperty CascadeInputTransparentProperty = BindableProperty.Create(nameof(CascadeInputTransparent), typeof(bool), typeof(Layout), true);

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }
    }

    // An observable list that reports each removed item, also on Clear().
    class ElementCollection<T> : ObservableCollection<T>
    {
        protected override void ClearItems() { while (Count > 0) RemoveAt(Count - 1); }
    }

    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> _children = new ElementCollection<T>();

        protected Layout()
        {
            _children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (T c in e.OldItems) { OnChildRemoved(c); OnRemoved(c); }
                if (e.NewItems != null) foreach (T c in e.NewItems) { OnChildAdded(c); OnAdded(c); }
            };
        }

        public IList<T> Children => _children;
        public override IEnumerable<Element> LogicalChildren => _children;
        protected virtual void OnAdded(T view) { }
        protected virtual void OnRemoved(T view) { }
    }
}
