// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): start-up, a kept install id, and events and errors written to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly List<Type> services = new List<Type>();

        public static string UserId { get; private set; }

        internal static bool IsStarted(Type service) { lock (services) return services.Contains(service); }

        public static void Start(string appSecret, params Type[] services)
        {
            // appSecret is ignored and nothing is sent, unlike App Center. Only the service types
            // are recorded, each once however often it is passed.
            lock (AppCenter.services) AppCenter.services.AddRange(services.Except(AppCenter.services).ToList());
            Console.WriteLine($"[AppCenter] started {string.Join(", ", services.Select(s => s.Name))}");
        }

        // Made on first request and kept with the app's preferences.
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (services)
            {
                var id = Preferences.Get("InstallId", string.Empty, "AppCenter");
                if (!Guid.TryParse(id, out var guid))
                    Preferences.Set("InstallId", (guid = Guid.NewGuid()).ToString(), "AppCenter");
                return Task.FromResult<Guid?>(guid);
            }
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Console.WriteLine($"[AppCenter] user {userId}");
        }

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0 ? string.Empty : " {" + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.WriteLine($"[Analytics] {name}{AppCenter.Format(properties)}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(AppCenter.IsStarted(typeof(Crashes)));

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.WriteLine($"[Crashes] {exception?.GetType().Name}: {exception?.Message}{AppCenter.Format(properties)}");
    }
}
