// Stand-in for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, MasterDetailPage), INavigation, toolbar items and alerts.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);
        public static readonly BindableProperty IconProperty = IconImageSourceProperty;

        // What the page showed through DisplayAlert, and the answers a caller queued for the next alerts (null: accept).
        public static readonly List<string> Alerts = new List<string>();
        public static readonly Queue<bool> AlertAnswers = new Queue<bool>();

        readonly ElementCollection<ToolbarItem> _toolbarItems = new ElementCollection<ToolbarItem>();

        public Page()
        {
            _toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem t in e.OldItems) if (t.Parent == this) t.Parent = null;
                if (e.NewItems != null) foreach (ToolbarItem t in e.NewItems) t.Parent = this;
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public IList<ToolbarItem> ToolbarItems => _toolbarItems;

        // Toolbar items are not logical children, yet take their dynamic resources (icons) from the page.
        internal override void OnResourcesChanged()
        {
            base.OnResourcesChanged();
            foreach (var t in _toolbarItems) t.ResourcesChangedDeep();
        }
        public bool HasAppeared { get; private set; }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        // Called by the host (the platform) when the page comes on screen or leaves it.
        public void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in ShownChildren) child.SendAppearing();
            // Xamarin.Forms leaves page sizing to the platform. Here, a page that has no width yet
            // when it appears is given the bounds (0, 0, ScreenWidth, ScreenHeight), that is 411
            // by 731.
            if (Width <= 0) Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
        }

        // A page on screen is given the size of a portrait phone screen (in device-independent units).
        internal const double ScreenWidth = 411, ScreenHeight = 731;

        public void SendDisappearing()
        {
            if (!HasAppeared) return;
            foreach (var child in ShownChildren) child.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        // The hardware back button: the page may handle it, else a navigation page pops.
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();
        protected virtual void LayoutChildren(double x, double y, double width, double height) { }

        public Task<bool> DisplayAlert(string title, string message, string cancel) => DisplayAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            // No dialog is shown. In Xamarin.Forms the task completes only when the user picks a
            // button. Here the alert text is recorded in Alerts and printed, and the task is
            // already complete. Its answer is the next queued value in AlertAnswers; when the
            // queue is empty, the answer is true only if an accept button was given, so a
            // cancel-only alert yields false.
            var text = $"[Alert] {title}: {message} [{(accept != null ? accept + "/" : "")}{cancel}]";
            lock (Alerts) Alerts.Add(text);
            Console.WriteLine(text);
            bool answer;
            lock (AlertAnswers) answer = AlertAnswers.Count > 0 ? AlertAnswers.Dequeue() : accept != null;
            return Task.FromResult(answer);
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var t in _toolbarItems) SetInheritedBindingContext(t, BindingContext);
            base.OnBindingContextChanged();
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                if (o is View ov && ov.Parent == b) ov.Parent = null;
                if (n is View nv) nv.Parent = (Element)b;
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new Element[] { Content };
    }

    public class NavigationPage : Page
    {
        static BindableProperty Attached<T>(string name, object def = null) => BindableProperty.CreateAttached(name, typeof(T), typeof(NavigationPage), def);
        public static readonly BindableProperty TitleViewProperty = Attached<View>("TitleView");
        public static readonly BindableProperty TitleIconImageSourceProperty = Attached<ImageSource>("TitleIconImageSource");

        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value)
        {
            bindable.SetValue(TitleViewProperty, value);
            if (value != null && bindable is Element e) value.Parent = e;
        }
        public static ImageSource GetTitleIconImageSource(BindableObject bindable) => (ImageSource)bindable.GetValue(TitleIconImageSourceProperty);
        public static void SetTitleIconImageSource(BindableObject bindable, ImageSource value) => bindable.SetValue(TitleIconImageSourceProperty, value);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushPage(root); }

        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        public IReadOnlyList<Page> Pages => _stack;
        public int StackDepth => _stack.Count;
        public override IEnumerable<Element> LogicalChildren => _stack;
        internal override IEnumerable<Page> ShownChildren => _stack.Count == 0 ? Enumerable.Empty<Page>() : new[] { CurrentPage };


        void PushPage(Page page)
        {
            if (_stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            _stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            // The animated flag is ignored, and the returned task is already complete. The
            // appearing and disappearing calls run synchronously before the method returns. In
            // Xamarin.Forms the task finishes only after the platform has shown the page.
            var shown = HasAppeared;
            if (shown) CurrentPage?.SendDisappearing();
            PushPage(page);
            if (shown) page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            RemoveAt(_stack.Count - 1);
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.CompletedTask;
            if (HasAppeared) CurrentPage.SendDisappearing();
            foreach (var p in _stack.Skip(1).ToList()) { _stack.Remove(p); if (p.Parent == this) p.Parent = null; }
            OnPropertyChanged(nameof(CurrentPage));
            if (HasAppeared) CurrentPage.SendAppearing();
            return Task.CompletedTask;
        }

        // Removing the shown page shows the one below it.
        void RemoveAt(int index)
        {
            var page = _stack[index];
            bool top = index == _stack.Count - 1, shown = HasAppeared && top;
            if (shown) page.SendDisappearing();
            _stack.RemoveAt(index);
            if (page.Parent == this) page.Parent = null;
            if (top) OnPropertyChanged(nameof(CurrentPage));
            if (shown) CurrentPage?.SendAppearing();
        }

        public void InsertPageBefore(Page page, Page before)
        {
            int i = _stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (_stack.Contains(page)) throw new ArgumentException("Cannot insert page which is already in the navigation stack");
            _stack.Insert(i, page);
            page.Parent = this;
        }

        public void RemovePage(Page page)
        {
            int i = _stack.IndexOf(page);
            if (i < 0) throw new ArgumentException("Page to remove must be contained on this Navigation Stack");
            if (_stack.Count == 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            RemoveAt(i);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (_stack.Count > 1) { PopAsync(); return true; }
            return false;
        }
    }

    public enum MasterBehavior { Default, Popover, Split, SplitOnLandscape, SplitOnPortrait }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false);
        public static readonly BindableProperty MasterBehaviorProperty = BindableProperty.Create(nameof(MasterBehavior), typeof(MasterBehavior), typeof(MasterDetailPage), MasterBehavior.Default);

        Page _master, _detail;

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public MasterBehavior MasterBehavior { get => (MasterBehavior)GetValue(MasterBehaviorProperty); set => SetValue(MasterBehaviorProperty, value); }

        /// <summary>
        /// Xamarin.Forms throws when Master or Detail is set to null, and when Master has no Title.
        /// This stub accepts null, which just detaches the old page, and accepts a Master with any
        /// title.
        /// </summary>
        public Page Master { get => _master; set => SwapChild(ref _master, value); }
        public Page Detail { get => _detail; set => SwapChild(ref _detail, value); }

        void SwapChild(ref Page field, Page value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (field == value) return;
            if (value != null && value.Parent != null && value.Parent != this) throw new InvalidOperationException($"{name} must not already have a parent.");
            var old = field;
            OnPropertyChanging(name);
            if (old != null) { if (HasAppeared) old.SendDisappearing(); old.Parent = null; }
            field = value;
            if (value != null) { value.Parent = this; if (HasAppeared) value.SendAppearing(); }
            OnPropertyChanged(name);
        }

        public override IEnumerable<Element> LogicalChildren => new Element[] { _master, _detail }.Where(p => p != null);
        internal override IEnumerable<Page> ShownChildren => new[] { _master, _detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented && MasterBehavior != MasterBehavior.Split) { IsPresented = false; return true; }
            return Detail?.SendBackButtonPressed() ?? false;
        }
    }

    /// <summary>
    /// The only part of Shell imitated is the TabBarIsVisible attached property, which defaults to
    /// true. This stub has none of the items, routing or navigation of Xamarin.Forms' Shell.
    /// </summary>
    public class Shell : Page
    {
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(MenuItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem));
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(MenuItem), true);
        public static readonly BindableProperty IconProperty = IconImageSourceProperty;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Clicked;

        // What a tap on the item does.
        public void Activate()
        {
            if (!IsEnabled) return;
            if (Command?.CanExecute(CommandParameter) ?? true) Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ToolbarItem : MenuItem { }
}
