// Stand-in for Xamarin.Forms: Element (parent/child tree, resources lookup), NameScope and FindByName.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));

        Element _parent;
        /// <summary>
        /// This stub lets AutomationId be set any number of times. In Xamarin.Forms, setting it
        /// while it already holds a value throws InvalidOperationException.
        /// </summary>
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string StyleId { get; set; }

        // Children in the visual tree: containers report theirs so a host can walk the screen.
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                OnPropertyChanging();
                _parent = value;
                SetInheritedBindingContext(this, value?.BindingContext);
                ResourcesChangedDeep();
                OnParentSet();
                OnPropertyChanged();
            }
        }

        protected virtual void OnParentSet() { }

        protected virtual void OnChildAdded(Element child) => child.Parent = this;
        protected virtual void OnChildRemoved(Element child) { if (child.Parent == this) child.Parent = null; }

        protected override void OnBindingContextChanged()
        {
            var ctx = BindingContext;
            foreach (var child in LogicalChildren.ToList()) SetChildInheritedBindingContext(child, ctx);
            base.OnBindingContextChanged();
        }

        protected virtual void SetChildInheritedBindingContext(Element child, object context) => SetInheritedBindingContext(child, context);

        internal override bool TryGetResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
            return base.TryGetResource(key, out value);
        }

        // The Resources of pages, views and the application.
        internal ResourceDictionary _resources;
        internal ResourceDictionary OwnResources
        {
            get
            {
                if (_resources == null) { _resources = new ResourceDictionary(); _resources.ValuesChanged += OnOwnResourcesChanged; }
                return _resources;
            }
            set
            {
                if (_resources == value) return;
                if (_resources != null) _resources.ValuesChanged -= OnOwnResourcesChanged;
                _resources = value;
                if (_resources != null) _resources.ValuesChanged += OnOwnResourcesChanged;
                OnPropertyChanged("Resources");
                ResourcesChangedDeep();
            }
        }

        void OnOwnResourcesChanged(object sender, EventArgs e) => ResourcesChangedDeep();

        // Re-resolves dynamic resources and implicit styles of this element and everything below it.
        internal void ResourcesChangedDeep()
        {
            OnResourcesChanged();
            foreach (var child in LogicalChildren.ToList()) child.ResourcesChangedDeep();
        }

        internal virtual void OnResourcesChanged() => RefreshDynamicResources();
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) { var o = scope.FindByName(name); if (o != null) return (T)o; }
            }
            return default(T);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }

        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }

        public void UnregisterName(string name) => _names.Remove(name);
    }
}
