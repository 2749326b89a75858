// Stand-in for Syncfusion.SfGauge.XForms: SfCircularGauge holding Scales (with Pointers) and Annotations; the
// pieces keep what they are given (nothing is drawn). Scales/pointers/annotations join the gauge's element tree.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public class SfCircularGauge : View
    {
        public static readonly BindableProperty ScalesProperty = BindableProperty.Create(nameof(Scales), typeof(ObservableCollection<Scale>), typeof(SfCircularGauge), null,
            propertyChanged: (b, o, n) => ((SfCircularGauge)b).Adopt(o as INotifyCollectionChanged, n as INotifyCollectionChanged), defaultValueCreator: b => ((SfCircularGauge)b).Adopt(null, new ObservableCollection<Scale>()));
        public static readonly BindableProperty AnnotationsProperty = BindableProperty.Create(nameof(Annotations), typeof(ObservableCollection<GaugeAnnotation>), typeof(SfCircularGauge), null,
            propertyChanged: (b, o, n) => ((SfCircularGauge)b).Adopt(o as INotifyCollectionChanged, n as INotifyCollectionChanged), defaultValueCreator: b => ((SfCircularGauge)b).Adopt(null, new ObservableCollection<GaugeAnnotation>()));

        public ObservableCollection<Scale> Scales { get => (ObservableCollection<Scale>)GetValue(ScalesProperty); set => SetValue(ScalesProperty, value); }
        public ObservableCollection<GaugeAnnotation> Annotations { get => (ObservableCollection<GaugeAnnotation>)GetValue(AnnotationsProperty); set => SetValue(AnnotationsProperty, value); }

        public override IEnumerable<Element> LogicalChildren => (Scales ?? new ObservableCollection<Scale>()).Cast<Element>().Concat(Annotations ?? new ObservableCollection<GaugeAnnotation>());

        T Adopt<T>(INotifyCollectionChanged old, T now) where T : class
        {
            if (old != null) old.CollectionChanged -= Children_Changed;
            if (now is INotifyCollectionChanged n) { n.CollectionChanged += Children_Changed; foreach (var e in ((System.Collections.IEnumerable)n).OfType<Element>()) e.Parent = this; }
            return now;
        }

        void Children_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var o in e.OldItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) if (o.Parent == this) o.Parent = null;
            foreach (var o in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>()) o.Parent = this;
        }
    }

    public class Scale : Element
    {
        public Scale() { Pointers.CollectionChanged += (s, e) => { foreach (var p in e.NewItems?.OfType<Pointer>() ?? Enumerable.Empty<Pointer>()) p.Parent = this; }; }

        public ObservableCollection<Pointer> Pointers { get; } = new ObservableCollection<Pointer>();
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public double StartAngle { get; set; } = 130;
        public double SweepAngle { get; set; } = 280;
        public double ScaleStartOffset { get; set; }
        public double ScaleEndOffset { get; set; }
        public double RimThickness { get; set; } = 10;
        public double RadiusFactor { get; set; } = 1;
        public bool ShowLabels { get; set; } = true;
        public bool ShowTicks { get; set; } = true;
        public bool ShowRim { get; set; } = true;
        public Color RimColor { get; set; } = Color.Default;

        public override IEnumerable<Element> LogicalChildren => Pointers;
    }

    public abstract class Pointer : Element
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Pointer), 0d);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Pointer), Color.Default);
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double Offset { get; set; }
        /// <summary>
        /// EnableAnimation and AnimationDuration are only stored here, and a new Value takes effect
        /// immediately. The library animates the pointer to its new value.
        /// </summary>
        public bool EnableAnimation { get; set; } = true;
        public double AnimationDuration { get; set; } = 1.5;
    }

    public class MarkerPointer : Pointer
    {
        public double MarkerHeight { get; set; } = 15;
        public double MarkerWidth { get; set; } = 15;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class GaugeAnnotation : Element
    {
        View _view;
        [JsonProperty] public double Angle { get; set; }
        [JsonProperty] public double Offset { get; set; }
        public View View { get => _view; set { if (_view != null && _view.Parent == this) _view.Parent = null; _view = value; if (value != null) value.Parent = this; } }

        public override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
    }
}
