// Stand-in for Xamarin.Forms: Application (main page, modal stack, lifecycle, resources), INavigation and Forms.Init.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    // The Navigation of an element: the nearest NavigationPage above it (or the detail of a MasterDetailPage) for the
    // navigation stack; the application for modals.
    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage np) return np;
                for (Page p = _owner as Page; p != null;)
                {
                    if (p is NavigationPage np) return np;
                    p = (p as MasterDetailPage)?.Detail;
                }
                return null;
            }
        }

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application is running.");

        public IReadOnlyList<Page> NavigationStack => Nav?.Pages ?? new Page[0];
        public IReadOnlyList<Page> ModalStack => Application.Current?.Modals ?? (IReadOnlyList<Page>)new Page[0];
        public void InsertPageBefore(Page page, Page before) => RequireNav.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => RequireNav.PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => RequireNav.PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => RequireNav.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// Modal pushes and pops complete synchronously here and ignore animated. No ModalPushing
        /// or ModalPopping event is raised, unlike the Xamarin.Forms Application.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) { App.PushModal(page); return Task.CompletedTask; }
        public void RemovePage(Page page) => RequireNav.RemovePage(page);
    }

    public class ModalEventArgs : EventArgs
    {
        public ModalEventArgs(Page modal) { Modal = modal; }
        public Page Modal { get; }
    }

    public class Application : Element, IResourcesProvider
    {
        static Application _current;
        Page _mainPage;
        readonly List<Page> _modals = new List<Page>();

        public Application() { _current = this; }

        public static Application Current { get => _current; set => _current = value; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                if (value == null) throw new ArgumentNullException(nameof(value));
                var old = _mainPage;
                OnPropertyChanging();
                if (old != null) { old.SendDisappearing(); old.Parent = null; }
                _mainPage = value;
                value.Parent = this;
                OnPropertyChanged();
                if (_modals.Count == 0) value.SendAppearing();
            }
        }

        internal IReadOnlyList<Page> Modals => _modals;

        // The page on top: the last modal, else the main page.
        public Page CurrentPage => _modals.LastOrDefault() ?? _mainPage;

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Nothing is stored here, and Properties starts empty on each run; Xamarin.Forms persists
        /// the dictionary and reloads it on the next start.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        public bool IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources { get => OwnResources; set => OwnResources = value; }

        public override IEnumerable<Element> LogicalChildren => (_mainPage == null ? Enumerable.Empty<Element>() : new Element[] { _mainPage }).Concat(_modals);

        public event EventHandler<ModalEventArgs> ModalPushed;
        public event EventHandler<ModalEventArgs> ModalPopped;

        internal void PushModal(Page page)
        {
            if (_modals.Contains(page)) throw new InvalidOperationException("The page is already shown modally.");
            CurrentPage?.SendDisappearing();
            _modals.Add(page);
            if (page.Parent == null) page.Parent = this;
            page.SendAppearing();
            ModalPushed?.Invoke(this, new ModalEventArgs(page));
        }

        internal Page PopModal()
        {
            if (_modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = _modals[_modals.Count - 1];
            page.SendDisappearing();
            _modals.RemoveAt(_modals.Count - 1);
            if (page.Parent == this) page.Parent = null;
            CurrentPage?.SendAppearing();
            ModalPopped?.Invoke(this, new ModalEventArgs(page));
            return page;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        // Called by the host (the platform) as the app starts, goes to the background and comes back.
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();

        // The hardware back button: the top page handles it, or a modal is closed.
        public bool SendBackButtonPressed()
        {
            var top = CurrentPage;
            if (top == null) return false;
            if (top.SendBackButtonPressed()) return true;
            if (_modals.Count > 0) { PopModal(); return true; }
            return false;
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Init only sets IsInitialized here; the platform Init methods of Xamarin.Forms also
        /// register renderers and device services.
        /// </summary>
        public static void Init() { IsInitialized = true; }
    }
}
