using System;
using System.IO;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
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

        /// <summary>
        /// The address is read from config.json next to the test binaries on every use.
        /// </summary>
        public static string EndPoint => (string)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json")))["CellarAPIEndPoint"];

        public virtual Task InitializeAsync()
        {
            // Each test gets its own data folder, so nothing saved by an earlier app carries over.
            string data = Path.Combine(Path.GetTempPath(), "valsano-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("VALSANO_DATA_DIR", data);
            // Subscribers left by the last test's pages would otherwise still get this app's
            // messages.
            MessagingCenter.ClearSubscribers();
            Server = CellarServer.Start(EndPoint);
            UserAuthority.Current.LogoutAsync();
            PopupNavigation.Instance.PopAllAsync();
            Xamarin.Forms.Page.Alerts.Clear();
            App = HostStart.Start();
            return Task.CompletedTask;
        }

        // Opens the side menu and taps an item, as a finger would, then waits for the page to show.
        protected async Task<string> Menu(string item, string expect = null)
        {
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            await Touch(item);
            return await Shows(expect ?? item);
        }

        // Makes the store current from its page under Locations, as a guest would.
        protected async Task SetCurrentStore(string store)
        {
            await Menu("Locations", store);
            await Tap(store, "[DIRECTIONS]");
            await Touch("SET AS CURRENT STORE");
            await Until(() => App.currentStoreName == store, store);   // its popup closes itself
        }

        // Taps what shows the words and waits until the screen shows what is expected.
        protected async Task<string> Tap(string words, string expect)
        {
            await Touch(words);
            return await Shows(expect);
        }

        // A list being reloaded has nothing to touch for a moment: try again for up to 3 s.
        static async Task Touch(string words)
        {
            // Screen.Tap gives false when nothing matched: 30 tries of 100 ms give 3 s, then it
            // gives up quietly and the following Shows reports the failure.
            for (int i = 0; i < 30 && !Screen.Tap(words); i++) await Task.Delay(100);
        }

        // Waits (up to 15 s) until the screen dump holds the text; returns the dump.
        protected static async Task<string> Shows(string text)
        {
            string dump = "";
            // 150 tries of 100 ms give 15 s; the match ignores case.
            for (int i = 0; i < 150; i++)
            {
                dump = Screen.Dump();
                if (dump.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return await Settled(dump);
                await Task.Delay(100);
            }
            throw new Xunit.Sdk.XunitException($"screen never showed '{text}':\n{dump}");
        }

        // The rest of a page loads after its first text: waits until the screen stays the same for 0.4 s (3 s at most).
        static async Task<string> Settled(string dump)
        {
            // same counts unchanged dumps in a row: 4 of them make 0.4 s; after 30 polls the last
            // dump is returned even if it never settled.
            for (int same = 0, i = 0; same < 4 && i < 30; i++)
            {
                await Task.Delay(100);
                string now = Screen.Dump();
                same = now == dump ? same + 1 : 0;
                dump = now;
            }
            return dump;
        }

        // Waits (up to 15 s) until the condition holds.
        protected static async Task Until(Func<bool> done, string what = null)
        {
            for (int i = 0; i < 150 && !done(); i++) await Task.Delay(100);
            Assert.True(done(), what);
        }

        // Waits (up to 15 s) until the screen no longer shows the text; returns the screen.
        protected static async Task<string> Gone(string text)
        {
            for (int i = 0; i < 150 && Screen.Dump().Contains(text); i++) await Task.Delay(100);
            string dump = Screen.Dump();
            Assert.DoesNotContain(text, dump);
            return dump;
        }

        // The login page's entries carry no placeholder: the first is the e-mail/card, the second the password.
        protected async Task<string> LogIn(string user, string password, string expect)
        {
            Screen.Type("1", user);
            Screen.Type("2", password);
            return await Tap("LOGIN", expect);
        }

        protected async Task SignIn(string user = "jane@zenvarix.example", string password = "Hoppy2024!")
        {
            // Signs in through the API without touching the screen, so the page stays where it is.
            Assert.Equal(LoyaltyAuthResult.Success, await UserAuthority.Current.LoginAsync(user, password));
        }

        public virtual async Task DisposeAsync()
        {
            // lets the page's last animations and background loads finish before the next app starts
            await Task.Delay(500);
            // A test that stopped the server itself sets Server to null.
            if (Server != null) await Server.DisposeAsync();
        }
    }
}
