// Stand-in for Xamarin.Forms: shorthand for the controls' bindable property declarations.
using System;

namespace Xamarin.Forms
{
    static class Bp
    {
        public static BindableProperty Create<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            Action<TOwner, object, object> changed = null, BindableProperty.CoerceValueDelegate coerce = null) where TOwner : BindableObject
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, coerceValue: coerce,
                propertyChanged: changed == null ? null : (BindableProperty.BindingPropertyChangedDelegate)((b, o, n) => { if (b is TOwner t) changed(t, o, n); }));
    }
}
