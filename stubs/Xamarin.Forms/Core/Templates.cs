// Stand-in for Xamarin.Forms: ImageSource family, DataTemplate/DataTemplateSelector, OnPlatform/On/OnIdiom.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract class ImageSource : Element
    {
        public virtual bool IsEmpty => false;
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => uri.IsAbsoluteUri ? new UriImageSource { Uri = uri } : throw new ArgumentException("uri is relative");

        public static implicit operator ImageSource(string source) =>
            source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    public sealed class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource));
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public static implicit operator FileImageSource(string file) => file == null ? null : (FileImageSource)FromFile(file);
        public static implicit operator string(FileImageSource file) => file?.File;
        public override string ToString() => "File: " + File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource));
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public override bool IsEmpty => Uri == null;
        public override string ToString() => "Uri: " + Uri;
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        /// <summary>
        /// A null string gives null here through the implicit operator, unlike Xamarin.Forms, whose
        /// converter throws InvalidOperationException for null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => (ImageSource)(string)value;
    }

    public class DataTemplate
    {
        readonly Func<object> _load;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _load = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }

        public object CreateContent()
        {
            if (this is DataTemplateSelector) throw new NotSupportedException("Cannot call CreateContent directly on a DataTemplateSelector");
            // A template built with the parameterless constructor returns null here, while
            // Xamarin.Forms throws InvalidOperationException. This stub also applies no template
            // bindings or values to the created content.
            return _load?.Invoke();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            // A selector that returns another selector is followed recursively here, while
            // Xamarin.Forms throws NotSupportedException in that case.
            return t is DataTemplateSelector s ? s.SelectTemplate(item, container) : t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public static class DataTemplateExtensions
    {
        public static DataTemplate SelectDataTemplate(this DataTemplate self, object item, BindableObject container) =>
            self is DataTemplateSelector s ? s.SelectTemplate(item, container) : self;
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        public IList<string> Platform { get; set; } = new List<string>();
        public object Value { get; set; }
    }

    // A value per platform; the app reads it as a T through the implicit conversion.
    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        bool _hasDefault;
        T _default;
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get => _default; set { _default = value; _hasDefault = true; } }
        T _android, _ios;
        bool _androidSet, _iosSet;
        public T Android { get => _android; set { _android = value; _androidSet = true; } }
        public T iOS { get => _ios; set { _ios = value; _iosSet = true; } }

        public OnPlatform() { }

        static T Convert(object value)
        {
            if (!TypeConversion.TryConvert(ref value, typeof(T))) throw new InvalidCastException($"Cannot convert \"{value}\" to {typeof(T)}");
            return value == null ? default(T) : (T)value;
        }

        public T Value
        {
            get
            {
                var on = Platforms.FirstOrDefault(o => o.Platform.Contains(Device.RuntimePlatform));
                if (on != null) return Convert(on.Value);
                if (Device.RuntimePlatform == Device.Android && _androidSet) return _android;
                if (Device.RuntimePlatform == Device.iOS && _iosSet) return _ios;
                return _hasDefault ? _default : default(T);
            }
        }

        public static implicit operator T(OnPlatform<T> onPlatform) => onPlatform == null ? default(T) : onPlatform.Value;
    }
}
