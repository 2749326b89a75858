/*
 * Fluent helpers that let list cells be built in a single expression. Each one sets one thing on
 * the element it is called on and returns that same element, typed as the caller's type, so calls
 * chain: new Label().Style("key").Text("Beer").LineBreakMode(LineBreakMode.TailTruncation).
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ValsaNo.Views.Beers
{
    /// <summary>
    /// Chainable setters used to build list cells in code
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Binds to the given path on the view's BindingContext, so the value follows whatever item
        /// the cell is bound to.
        /// </summary>
        public static T Bind<T>(this T view, BindableProperty property, string path) where T : BindableObject
        {
            view.SetBinding(property, path);
            return view;
        }

        public static T Set<T>(this T view, Action<T> action) where T : BindableObject
        {
            action(view);
            return view;
        }

        /// <summary>
        /// Behaves the same as Set under another name.
        /// </summary>
        public static T Invoke<T>(this T view, Action<T> action) where T : BindableObject => view.Set(action);

        public static T Style<T>(this T view, Style style) where T : VisualElement
        {
            view.Style = style;
            return view;
        }

        /// <summary>
        /// Looks the style up by key in the application resources, and the value found there must
        /// be a Style.
        /// </summary>
        public static T Style<T>(this T view, string key) where T : VisualElement => view.Style((Style)Application.Current.Resources[key]);

        public static T Text<T>(this T label, string text) where T : Label
        {
            label.Text = text;
            return label;
        }

        public static T LineBreakMode<T>(this T label, LineBreakMode mode) where T : Label
        {
            label.LineBreakMode = mode;
            return label;
        }

        public static T HeightSize<T>(this T view, string key) where T : VisualElement
        {
            // The resource must hold a double, because a boxed int or any other type fails the
            // unboxing cast.
            view.HeightRequest = (double)Application.Current.Resources[key];
            return view;
        }

        public static T WidthSize<T>(this T view, string key) where T : VisualElement
        {
            view.WidthRequest = (double)Application.Current.Resources[key];
            return view;
        }

        public static T Id<T>(this T view, string id) where T : Element
        {
            view.StyleId = id;
            return view;
        }

        public static T Margin<T>(this T view, Thickness margin) where T : View
        {
            view.Margin = margin;
            return view;
        }

        public static T TranslationY<T>(this T view, double y) where T : VisualElement
        {
            view.TranslationY = y;
            return view;
        }

        public static StackLayout Spacing(this StackLayout layout, double spacing)
        {
            layout.Spacing = spacing;
            return layout;
        }

        /// <summary>
        /// Adds the children in argument order, after any that are already present.
        /// </summary>
        public static StackLayout Children(this StackLayout layout, params View[] children)
        {
            foreach (View child in children)
                layout.Children.Add(child);
            return layout;
        }

        public static Frame Content(this Frame frame, View content)
        {
            frame.Content = content;
            return frame;
        }

        /// <summary>
        /// Defaults to AspectFit when called with no argument.
        /// </summary>
        public static CachedImage Aspect(this CachedImage image, Aspect aspect = Xamarin.Forms.Aspect.AspectFit)
        {
            image.Aspect = aspect;
            return image;
        }

        /// <summary>
        /// With the default of 0, a failed image load is not retried.
        /// </summary>
        public static CachedImage RetryCount(this CachedImage image, int count = 0)
        {
            image.RetryCount = count;
            return image;
        }

        /// <summary>
        /// Sets the image shown when loading fails, and the string is used as that placeholder's
        /// source.
        /// </summary>
        public static CachedImage Error(this CachedImage image, string placeholder)
        {
            image.ErrorPlaceholder = placeholder;
            return image;
        }
    }
}
