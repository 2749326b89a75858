// Stand-in for Xamarin.Forms: layouts (ContentView, Frame, ScrollView, StackLayout, Grid and its definitions, FlexLayout).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum FlexDirection { Column, ColumnReverse, Row, RowReverse }
    public enum GridUnitType { Absolute, Star, Auto }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = Bp.Create<ContentView, View>(nameof(Content), changed: (c, o, n) =>
        {
            if (o is View ov && ov.Parent == c) ov.Parent = null;
            if (n is View nv) nv.Parent = c;
        });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = Bp.Create<Frame, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty HasShadowProperty = Bp.Create<Frame, bool>(nameof(HasShadow), true);
        public static readonly BindableProperty CornerRadiusProperty = Bp.Create<Frame, float>(nameof(CornerRadius), -1f);

        public Frame() { Padding = new Thickness(20); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = Bp.Create<ScrollView, View>(nameof(Content), changed: (c, o, n) =>
        {
            if (o is View ov && ov.Parent == c) ov.Parent = null;
            if (n is View nv) nv.Parent = c;
        });
        /// <summary>
        /// These are ordinary bindable properties here, so SetValue from outside moves them without
        /// raising Scrolled. In Xamarin.Forms they are read-only and only scrolling changes them.
        /// </summary>
        public static readonly BindableProperty ScrollXProperty = Bp.Create<ScrollView, double>(nameof(ScrollX));
        public static readonly BindableProperty ScrollYProperty = Bp.Create<ScrollView, double>(nameof(ScrollY));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public double ScrollX => (double)GetValue(ScrollXProperty);
        public double ScrollY => (double)GetValue(ScrollYProperty);
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };

        public event EventHandler<ScrolledEventArgs> Scrolled;

        // Scrolling finishes at once; a finger's scroll goes through SendScrolled.
        public Task ScrollToAsync(double x, double y, bool animated) { SendScrolled(x, y); return Task.CompletedTask; }
        /// <summary>
        /// The element and position are ignored here. The offset stays where it is and Scrolled is
        /// raised with the unchanged values. Xamarin.Forms scrolls to bring the element into view.
        /// </summary>
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) { SendScrolled(ScrollX, ScrollY); return Task.CompletedTask; }

        public void SendScrolled(double x, double y)
        {
            SetValue(ScrollXProperty, x); SetValue(ScrollYProperty, y);
            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
        }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = Bp.Create<StackLayout, StackOrientation>(nameof(Orientation));
        public static readonly BindableProperty SpacingProperty = Bp.Create<StackLayout, double>(nameof(Spacing), 6d);

        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class FlexLayout : Layout<View>
    {
        public static readonly BindableProperty DirectionProperty = Bp.Create<FlexLayout, FlexDirection>(nameof(Direction), FlexDirection.Row);
        public FlexDirection Direction { get => (FlexDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
    }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public struct GridLength
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value; GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? $"{Value.ToString(CultureInfo.InvariantCulture)}*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = ((string)value).Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = Bp.Create<RowDefinition, GridLength>(nameof(Height), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = Bp.Create<ColumnDefinition, GridLength>(nameof(Width), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    /// <summary>
    /// This is a plain list here, so adding, removing or resizing a definition raises no event. In
    /// Xamarin.Forms the collection tells the grid to lay out again.
    /// </summary>
    public class DefinitionCollection<T> : List<T> where T : BindableObject { }
    public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        /// <summary>
        /// These attached properties accept any int here. Xamarin.Forms rejects a negative row or
        /// column and a span below 1.
        /// </summary>
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = Bp.Create<Grid, double>(nameof(RowSpacing), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = Bp.Create<Grid, double>(nameof(ColumnSpacing), 6d);
        public static readonly BindableProperty RowDefinitionsProperty = Bp.Create<Grid, RowDefinitionCollection>(nameof(RowDefinitions));
        public static readonly BindableProperty ColumnDefinitionsProperty = Bp.Create<Grid, ColumnDefinitionCollection>(nameof(ColumnDefinitions));

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
    }
}
