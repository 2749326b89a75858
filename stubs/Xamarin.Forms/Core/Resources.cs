// Stand-in for Xamarin.Forms: ResourceDictionary (merged dictionaries, change notification), Style, Setter, Behavior.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ResourceDictionary d in e.OldItems) d.ValuesChanged -= OnMergedChanged;
                if (e.NewItems != null) foreach (ResourceDictionary d in e.NewItems) d.ValuesChanged += OnMergedChanged;
                OnValuesChanged();
            };
        }

        // Raised when this dictionary or one merged into it changes, so dynamic resources and implicit styles re-resolve.
        internal event EventHandler ValuesChanged;
        void OnMergedChanged(object sender, EventArgs e) => OnValuesChanged();
        /// <summary>
        /// Listeners get EventArgs.Empty and must re-read what they use, whereas the Xamarin.Forms
        /// event carries the key-value pairs that changed.
        /// </summary>
        void OnValuesChanged() => ValuesChanged?.Invoke(this, EventArgs.Empty);

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        public object this[string key]
        {
            get
            {
                if (TryGetValue(key, out var v)) return v;
                throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            }
            set { _inner[key] = value; OnValuesChanged(); }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value)) return true;
            for (int i = _merged.Count - 1; i >= 0; i--) if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
            OnValuesChanged();
        }

        // A style without a key applies to every element of its target type.
        public void Add(Style implicitStyle) => Add(implicitStyle.TargetType.FullName, implicitStyle);
        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);

        public bool ContainsKey(string key) => _inner.ContainsKey(key);
        public bool Remove(string key) { var r = _inner.Remove(key); if (r) OnValuesChanged(); return r; }
        public void Clear() { _inner.Clear(); OnValuesChanged(); }
        public int Count => _inner.Count;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        public bool IsReadOnly => false;

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int index) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, index);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, BindableObject.ValuePriority from)
        {
            if (Property == null) return;
            if (Value is BindingBase binding) target.SetBindingCore(Property, binding, from);
            else if (Value is Internals.DynamicResource dyn) target.SetDynamicResourceCore(Property, dyn.Key, from);
            else target.SetValueCore(Property, Value, from, false);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        /// <summary>
        /// Add(Style) never reads this, so a style with a Class is stored under its target type's
        /// full name like an implicit style, while Xamarin.Forms keys class styles separately from
        /// implicit ones.
        /// </summary>
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        IEnumerable<Setter> AllSetters => (BasedOn?.AllSetters ?? Enumerable.Empty<Setter>()).Concat(Setters);

        internal void Apply(BindableObject target, BindableObject.ValuePriority from) { foreach (var s in AllSetters) s.Apply(target, from); }

        internal void Unapply(BindableObject target) { foreach (var s in AllSetters) if (s.Property != null) target.UnapplyStyleValue(s.Property); }
    }

    public abstract class Behavior : BindableObject
    {
        protected Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Behavior() : this(typeof(BindableObject)) { }
        protected Type AssociatedType { get; }

        internal void Attach(BindableObject bindable)
        {
            if (!AssociatedType.IsInstanceOfType(bindable)) throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }

        internal void Detach(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }
}

namespace Xamarin.Forms.Internals
{
    // The value of a {DynamicResource} in a Setter: resolved on the styled element.
    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }
}
