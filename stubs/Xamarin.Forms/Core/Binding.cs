// Stand-in for Xamarin.Forms: Binding, BindingBase, IValueConverter and the expression that follows a path through INotifyPropertyChanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        /// <summary>
        /// Mode and StringFormat can be changed at any time in this stub, even while the binding is
        /// applied to a target. Xamarin.Forms throws InvalidOperationException when an applied
        /// binding is modified.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            // A null, empty or "." path is accepted here, and the expression then binds to the
            // context object itself. Xamarin.Forms' Binding(string path, ...) constructor throws
            // for a null or blank path.
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    // One binding applied to one target property.
    sealed class BindingExpression
    {
        sealed class Part { public string Name; public string Index; }

        public readonly BindingBase Binding;
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<Part> _parts = new List<Part>();
        readonly List<(INotifyPropertyChanged src, PropertyChangedEventHandler h)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _context;
        BindableObject.ValuePriority _from;
        bool _updatingSource;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            Binding = binding; _target = target; _property = property;
            var path = (binding as Binding)?.Path?.Trim();
            if (string.IsNullOrEmpty(path) || path == ".") return;
            foreach (var raw in path.Split('.'))
            {
                var seg = raw.Trim();
                int b = seg.IndexOf('[');
                if (b < 0) { _parts.Add(new Part { Name = seg }); continue; }
                if (b > 0) _parts.Add(new Part { Name = seg.Substring(0, b) });
                while (b >= 0)
                {
                    int e = seg.IndexOf(']', b);
                    _parts.Add(new Part { Index = seg.Substring(b + 1, e - b - 1) });
                    b = seg.IndexOf('[', e);
                }
            }
        }

        public BindingMode RealMode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;
        Binding B => Binding as Binding;

        public void Apply(object context, BindableObject.ValuePriority from)
        {
            _from = from;
            if (B?.Source != null) context = B.Source;
            Detach();
            _context = context;
            var mode = RealMode;
            if (mode == BindingMode.OneWayToSource) { UpdateSource(); Subscribe(false); return; }
            Subscribe(mode != BindingMode.OneTime);
            PushToTarget();
        }

        public void Detach()
        {
            foreach (var (src, h) in _subs) src.PropertyChanged -= h;
            _subs.Clear();
        }

        void Subscribe(bool listen)
        {
            if (!listen) return;
            object obj = _context;
            foreach (var part in _parts)
            {
                if (obj == null) return;
                if (obj is INotifyPropertyChanged npc)
                {
                    var name = part.Name ?? "Item";
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (part.Name == null && e.PropertyName.StartsWith("Item[")))
                            Refresh();
                    };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (!TryRead(obj, part, out obj)) return;
            }
        }

        void Refresh()
        {
            if (_updatingSource) return;
            Detach();
            Subscribe(RealMode != BindingMode.OneTime && RealMode != BindingMode.OneWayToSource);
            if (RealMode == BindingMode.OneWay || RealMode == BindingMode.TwoWay) PushToTarget();
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.GetTypeInfo().BaseType)
            {
                var p = t.GetTypeInfo().DeclaredProperties.FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
                if (p != null) return p;
            }
            return null;
        }

        static PropertyInfo FindIndexer(Type t)
        {
            for (; t != null; t = t.GetTypeInfo().BaseType)
            {
                var p = t.GetTypeInfo().DeclaredProperties.FirstOrDefault(x => x.GetIndexParameters().Length == 1);
                if (p != null) return p;
            }
            return t?.GetTypeInfo().ImplementedInterfaces.SelectMany(i => i.GetRuntimeProperties()).FirstOrDefault(x => x.GetIndexParameters().Length == 1);
        }

        static bool TryRead(object obj, Part part, out object value)
        {
            value = null;
            if (obj == null) return false;
            try
            {
                if (part.Name != null)
                {
                    var p = FindProperty(obj.GetType(), part.Name);
                    if (p == null || p.GetMethod == null) return false;
                    value = p.GetValue(obj);
                    return true;
                }
                if (obj is IList list && int.TryParse(part.Index, out var i)) { if (i < 0 || i >= list.Count) return false; value = list[i]; return true; }
                var ix = FindIndexer(obj.GetType());
                if (ix == null) return false;
                object key = part.Index;
                if (!TypeConversion.TryConvert(ref key, ix.GetIndexParameters()[0].ParameterType)) return false;
                value = ix.GetValue(obj, new[] { key });
                return true;
            }
            catch (TargetInvocationException) { return false; }
            catch (KeyNotFoundException) { return false; }
        }

        void PushToTarget()
        {
            object value = _context;
            bool ok = true;
            foreach (var part in _parts) if (!(ok = TryRead(value, part, out value))) break;
            if (!ok) value = _property.DefaultValue;
            else
            {
                if (B?.Converter != null) value = B.Converter.Convert(value, _property.ReturnType, B.ConverterParameter, CultureInfo.CurrentUICulture);
                if (Binding.StringFormat != null && value != null) value = string.Format(Binding.StringFormat, value);
            }
            _target.SetValueFromBinding(_property, value, _from);
        }

        // Writes the target's value back to the end of the path (TwoWay, OneWayToSource).
        public void UpdateSource()
        {
            if (_parts.Count == 0 || _updatingSource) return;
            object obj = _context;
            for (int i = 0; i < _parts.Count - 1; i++) if (!TryRead(obj, _parts[i], out obj)) return;
            if (obj == null) return;
            var last = _parts[_parts.Count - 1];
            PropertyInfo p = last.Name != null ? FindProperty(obj.GetType(), last.Name) : FindIndexer(obj.GetType());
            if (p == null || p.SetMethod == null) return;
            object value = _target.GetValue(_property);
            if (B?.Converter != null) value = B.Converter.ConvertBack(value, p.PropertyType, B.ConverterParameter, CultureInfo.CurrentUICulture);
            if (!TypeConversion.TryConvert(ref value, p.PropertyType)) return;
            _updatingSource = true;
            try
            {
                if (last.Name != null) p.SetValue(obj, value);
                else
                {
                    object key = last.Index;
                    if (obj is IList list && int.TryParse(last.Index, out var i)) list[i] = value;
                    else if (TypeConversion.TryConvert(ref key, p.GetIndexParameters()[0].ParameterType)) p.SetValue(obj, value, new[] { key });
                }
            }
            finally { _updatingSource = false; }
        }
    }
}
