// Stand-in for Xamarin.Forms: MessagingCenter, DependencyService, Command, Device and the view animation extensions (which finish at once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        public static IMessagingCenter Instance { get; } = new MessagingCenter();

        /// <summary>
        /// Subscribers are held by strong references, so one that is never unsubscribed stays alive
        /// and keeps getting messages; the library holds them weakly and drops those that are
        /// collected.
        /// </summary>
        sealed class Sub { public object Subscriber; public Action<object, object> Callback; }
        readonly Dictionary<(string, Type, Type), List<Sub>> _subs = new Dictionary<(string, Type, Type), List<Sub>>();

        void Add(string message, Type sender, Type args, object subscriber, Action<object, object> callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            if (callback == null) throw new ArgumentNullException("callback");
            lock (_subs)
            {
                if (!_subs.TryGetValue((message, sender, args), out var list)) _subs[(message, sender, args)] = list = new List<Sub>();
                list.Add(new Sub { Subscriber = subscriber, Callback = callback });
            }
        }

        void Deliver(string message, Type sender, Type args, object s, object a)
        {
            List<Sub> list;
            lock (_subs) list = _subs.TryGetValue((message, sender, args), out var l) ? l.ToList() : null;
            if (list == null) return;
            foreach (var sub in list)
            {
                bool live;
                lock (_subs) live = _subs.TryGetValue((message, sender, args), out var l) && l.Contains(sub);
                if (live) sub.Callback(s, a);
            }
        }

        void Remove(string message, Type sender, Type args, object subscriber)
        {
            lock (_subs) if (_subs.TryGetValue((message, sender, args), out var list)) list.RemoveAll(x => x.Subscriber == subscriber);
        }

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args) => Deliver(message, typeof(TSender), typeof(TArgs), sender ?? throw new ArgumentNullException(nameof(sender)), args);
        void IMessagingCenter.Send<TSender>(TSender sender, string message) => Deliver(message, typeof(TSender), null, sender ?? throw new ArgumentNullException(nameof(sender)), null);
        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source) =>
            Add(message, typeof(TSender), typeof(TArgs), subscriber, (s, a) => { if (source == null || source == s) callback((TSender)s, (TArgs)a); });
        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source) =>
            Add(message, typeof(TSender), null, subscriber, (s, a) => { if (source == null || source == s) callback((TSender)s); });
        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message) => Remove(message, typeof(TSender), typeof(TArgs), subscriber);
        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message) => Remove(message, typeof(TSender), null, subscriber);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Instance.Send(sender, message, args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => Instance.Send(sender, message);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender, TArgs>(subscriber, message);
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender>(subscriber, message);

        // Drops every subscription (a fresh process state for a host or a test starting the app again).
        public static void ClearSubscribers() { var m = (MessagingCenter)Instance; lock (m._subs) m._subs.Clear(); }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly List<Type> Registered = new List<Type>();
        static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();
        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            // Registering again (a new Application in the same process) starts from a fresh instance.
            lock (Registered) { Registered.Remove(typeof(TImpl)); Registered.Add(typeof(TImpl)); }
            lock (Singletons) Singletons.Remove(typeof(TImpl));
        }

        // Registered types first, then [assembly: Dependency(typeof(X))] in every loaded assembly.
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type impl;
            lock (Registered) impl = Registered.LastOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (impl == null)
                impl = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetCustomAttributes(typeof(DependencyAttribute), false).Cast<DependencyAttribute>(); } catch { return Enumerable.Empty<DependencyAttribute>(); } })
                    .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
            if (impl == null) return null;
            if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl);
            lock (Singletons)
            {
                if (!Singletons.TryGetValue(impl, out var o)) Singletons[impl] = o = Activator.CreateInstance(impl);
                return (T)o;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(execute == null ? null : (Action<object>)(o => execute())) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(execute) { if (canExecute == null) throw new ArgumentNullException(nameof(canExecute)); _canExecute = o => canExecute(); }

        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        static bool Valid(object o) => o != null ? o is T : !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;

        public Command(Action<T> execute) : base(o => { if (Valid(o)) execute((T)o); }) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (Valid(o)) execute((T)o); }, o => Valid(o) && canExecute((T)o))
        { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        /// <summary>
        /// Fixed at Android unless set; in the library the running platform supplies this value.
        /// </summary>
        public static string RuntimePlatform { get; set; } = Android;

        // Uris the app asked the phone to open.
        public static readonly List<Uri> OpenedUris = new List<Uri>();

        /// <summary>
        /// The sizes are fixed for every platform and targetElementType and useOldSizes are
        /// ignored, whereas the library asks the platform for them.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes = false)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());

        // One main thread: what is sent to it runs one at a time.
        static readonly object MainThreadLock = new object();
        /// <summary>
        /// Runs the action at once on the calling thread, under a lock, and returns after it ends;
        /// the library queues it for the UI thread and returns straight away.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) { lock (MainThreadLock) action(); }

        /// <summary>
        /// Both overloads run the work before returning, so an exception reaches the caller
        /// directly instead of faulting the returned task as in the library.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action) { BeginInvokeOnMainThread(action); return Task.CompletedTask; }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) { Task task = null; BeginInvokeOnMainThread(() => task = funcTask()); return task; }

        /// <summary>
        /// Opens nothing: the Uri is only kept in OpenedUris and written to the console.
        /// </summary>
        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris) OpenedUris.Add(uri);
            Console.WriteLine("[OpenUri] " + uri);
        }

        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        // Calls back every interval for as long as the callback returns true.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            int busy = 0;
            // The callback runs on a thread-pool thread, not the main thread as in the library,
            // and a tick that comes while the last call is still running is skipped.
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref busy, 1) == 1) return;
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (!again) { lock (Timers) Timers.Remove(timer); timer.Dispose(); }
                    busy = 0;
                }
            });
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, interval);
        }
    }

    public static class ViewExtensions
    {
        // No frames are drawn: each animation sets its final value and reports it was not cancelled.
        static Task<bool> Done(Action set) { set(); return Task.FromResult(false); }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Done(() => view.Opacity = opacity);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
            => Done(() => { view.TranslationX = x; view.TranslationY = y; });
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Done(() => view.Scale = scale);
        public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done(() => view.RotationY = rotation);
        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) => Done(() => view.Layout(bounds));
        /// <summary>
        /// Does nothing here, since the animations above finish before they return.
        /// </summary>
        public static void CancelAnimations(this VisualElement view) { }
    }
}
