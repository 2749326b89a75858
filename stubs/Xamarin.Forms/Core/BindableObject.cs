// Stand-in for Xamarin.Forms: BindableProperty, BindableObject (value store, bindings, dynamic resources).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        /// <summary>
        /// Always false in this stub, which has no CreateReadOnly; in Xamarin.Forms a property made
        /// with CreateReadOnly reports true here.
        /// </summary>
        public bool IsReadOnly => false;
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal ValidateValueDelegate ValidateValue;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate,
            BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator)
        {
            // No arguments are checked: a null name or declaring type is accepted, and a non-null
            // default value that does not match the return type is stored as given. Xamarin.Forms
            // throws an ArgumentNullException or ArgumentException in these cases.
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            if (defaultValue == null && returnType.GetTypeInfo().IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue; DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            ValidateValue = validate; PropertyChanged = changed; PropertyChanging = changing; CoerceValue = coerce; DefaultValueCreator = creator;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        // Converts a value to the property's type: identity, IConvertible, enums, implicit operators, TypeConverter.
        internal bool TryConvert(ref object value) => TypeConversion.TryConvert(ref value, ReturnType);
        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    static class TypeConversion
    {
        public static bool TryConvert(ref object value, Type type)
        {
            if (type == null || type == typeof(object)) return true;
            if (value == null) return !type.GetTypeInfo().IsValueType || Nullable.GetUnderlyingType(type) != null;
            var vt = value.GetType();
            if (type.IsAssignableFrom(vt)) return true;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target.GetTypeInfo().IsEnum)
                {
                    if (value is string s) { value = Enum.Parse(target, s, true); return true; }
                    if (value is IConvertible) { value = Enum.ToObject(target, value); return true; }
                }
                var op = FindImplicit(vt, vt, target) ?? FindImplicit(target, vt, target);
                if (op != null) { value = op.Invoke(null, new[] { value }); return true; }
                if (target == typeof(string)) { value = value.ToString(); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                { value = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture); return true; }
                var tc = TypeDescriptor.GetConverter(target);
                if (tc != null && tc.CanConvertFrom(vt)) { value = tc.ConvertFrom(null, CultureInfo.InvariantCulture, value); return true; }
            }
            catch (Exception) { }
            return false;
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to) =>
            on.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == to
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextPropertyChanged());

        // Priority of the source that set a value: a style never overrides a local value.
        internal enum ValuePriority { Default = 0, ImplicitStyle = 1, Style = 2, Local = 3 }

        internal sealed class Slot
        {
            public object Value; public bool HasValue; public ValuePriority From;
            public BindingExpression Binding; public ValuePriority BindingFrom;
            public string DynamicKey; public ValuePriority DynamicFrom;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal object InheritedContext;
        bool _applyingBinding;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (!_slots.TryGetValue(p, out var s) && create) _slots[p] = s = new Slot();
            return s;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var s = GetSlot(property, false);
            if (s != null && s.HasValue) return s.Value;
            if (property.DefaultValueCreator != null)
            {
                s = GetSlot(property, true);
                s.Value = property.DefaultValueCreator(this); s.HasValue = true;
                return s.Value;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            if (s.DynamicKey != null) { s.DynamicKey = null; }
            if (s.Binding != null && !_applyingBinding)
            {
                var mode = s.Binding.RealMode;
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(property);
            }
            if (SetValueCore(property, value, ValuePriority.Local, true) && s.Binding != null && !_applyingBinding)
            {
                var mode = s.Binding.RealMode;
                if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource) s.Binding.UpdateSource();
            }
        }

        // Stores a value if the caller's priority allows it; raises the change notifications. Returns true when stored.
        internal bool SetValueCore(BindableProperty property, object value, ValuePriority from, bool throwOnInvalid)
        {
            if (!property.TryConvert(ref value))
            {
                if (throwOnInvalid) throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
                return false;
            }
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
            {
                if (throwOnInvalid) throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
                return false;
            }
            if (property.CoerceValue != null) value = property.CoerceValue(this, value);
            var s = GetSlot(property, true);
            if (from < s.From) return false;
            var old = GetValue(property);
            s.From = from;
            if (s.HasValue && Equals(old, value)) return true;
            property.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            s.Value = value; s.HasValue = true;
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
            return true;
        }

        // Resets a value set at the given priority (or lower) back to its default.
        internal void ClearValueCore(BindableProperty property, ValuePriority upTo)
        {
            var s = GetSlot(property, false);
            if (s == null || !s.HasValue || s.From > upTo) return;
            var old = s.Value;
            var def = property == BindingContextProperty ? InheritedContext
                : property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
            s.From = ValuePriority.Default;
            if (Equals(old, def)) { s.Value = def; return; }
            property.PropertyChanging?.Invoke(this, old, def);
            OnPropertyChanging(property.PropertyName);
            s.Value = def;
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, def);
        }

        // Drops what a style set on this property (value, binding or dynamic resource); local values stay.
        internal void UnapplyStyleValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null) return;
            if (s.Binding != null && s.BindingFrom < ValuePriority.Local) RemoveBinding(property);
            if (s.DynamicKey != null && s.DynamicFrom < ValuePriority.Local) s.DynamicKey = null;
            ClearValueCore(property, ValuePriority.Style);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding) => SetBindingCore(targetProperty, binding, ValuePriority.Local);

        internal void SetBindingCore(BindableProperty targetProperty, BindingBase binding, ValuePriority from)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var s = GetSlot(targetProperty, true);
            if (from < s.BindingFrom && s.Binding != null) return;
            s.Binding?.Detach();
            s.DynamicKey = null;
            s.Binding = new BindingExpression(binding, this, targetProperty);
            s.BindingFrom = from;
            s.Binding.Apply(targetProperty == BindingContextProperty ? InheritedContext : BindingContext, from);
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null) return;
            s.Binding.Detach(); s.Binding = null;
        }

        // Called by a binding expression to store what it read from the source.
        internal void SetValueFromBinding(BindableProperty property, object value, ValuePriority from)
        {
            _applyingBinding = true;
            try { SetValueCore(property, value, from, false); }
            finally { _applyingBinding = false; }
        }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResourceCore(property, key, ValuePriority.Local);

        internal void SetDynamicResourceCore(BindableProperty property, string key, ValuePriority from)
        {
            var s = GetSlot(property, true);
            if (from < s.DynamicFrom && s.DynamicKey != null) return;
            if (s.Binding != null) RemoveBinding(property);
            s.DynamicKey = key; s.DynamicFrom = from;
            ApplyDynamicResource(property, s);
        }

        void ApplyDynamicResource(BindableProperty property, Slot s)
        {
            if (s.DynamicKey != null && TryGetResource(s.DynamicKey, out var value))
                SetValueCore(property, value, s.DynamicFrom, false);
        }

        // Resource lookup for dynamic resources; elements look up their tree, then the application.
        internal virtual bool TryGetResource(string key, out object value)
        {
            var app = Application.Current;
            if (app != null && app.Resources.TryGetValue(key, out value)) return true;
            value = null; return false;
        }

        // Re-reads every dynamic resource of this object (after a dictionary or the tree changed).
        internal void RefreshDynamicResources()
        {
            foreach (var kv in _slots.Where(kv => kv.Value.DynamicKey != null).ToList()) ApplyDynamicResource(kv.Key, kv.Value);
        }

        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots => _slots;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.InheritedContext = value;
            var s = bindable.GetSlot(BindingContextProperty, true);
            if (s.Binding != null) { s.Binding.Apply(value, s.BindingFrom); return; }
            if (s.From > ValuePriority.Default) return;
            bindable.SetValueCore(BindingContextProperty, value, ValuePriority.Default, false);
        }

        void BindingContextPropertyChanged()
        {
            var ctx = BindingContext;
            foreach (var kv in _slots.Where(kv => kv.Value.Binding != null && kv.Key != BindingContextProperty).ToList())
                kv.Value.Binding.Apply(ctx, kv.Value.BindingFrom);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }
}
