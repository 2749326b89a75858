using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using ValsaNo.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValsaNo.Tests
{
    // Each test: a fresh Cellar API stand-in on the address config.json names, empty app data, and the app
    // started the way the host starts it.
    public abstract class AppHarness : IAsyncLifetime
    {
        protected WebApplication Server;
        protected App App;

        public static string EndPoint => (string)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json")))["CellarAPIEndPoint"];

        public virtual Task InitializeAsync()
        {
            string data = Path.Combine(Path.GetTempPath(), "valsano-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("VALSANO_DATA_DIR", data);
            MessagingCenter.ClearSubscribers();
            Server = CellarServer.Start(EndPoint);
            UserAuthority.Current.LogoutAsync();
            App = HostStart.Start();
            return Task.CompletedTask;
        }

        public virtual async Task DisposeAsync()
        {
            if (Server != null) await Server.DisposeAsync();
        }
    }
}
