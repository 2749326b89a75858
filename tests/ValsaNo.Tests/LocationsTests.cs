/*
 * Exercises the store list, map, store detail page and nearby-store prompt against the test
 * server, with the device position supplied through the VALSANO_GPS environment variable. Setup
 * and teardown clear that variable, and setup also resets two private statics of LocationDetector
 * by reflection before the app starts. Pull, TapAgain and Detail are shared steps: refreshing
 * whichever list is visible, retrying a tap on a rebuilt list, and opening one store's detail from
 * the Locations menu.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using ValsaNo.Host;
using ValsaNo.Sensors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class LocationsTests : AppHarness
    {
        const string Houston = "29.77,-95.37";   // 0.7 mi from Riverside, far from every other store

        public override Task InitializeAsync()
        {
            // The variable and the statics are reset before base.InitializeAsync runs, so the new
            // app starts with them cleared; static fields outlive each test's app in the same
            // process, so without this reset one test's prompt state would carry into the next.
            Environment.SetEnvironmentVariable("VALSANO_GPS", null);
            // a fresh launch: the nearby-store prompt has not been shown yet
            typeof(LocationDetector).GetField("lastPresentation", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
            typeof(LocationDetector).GetField("lastPopup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return base.InitializeAsync();
        }

        public override async Task DisposeAsync()
        {
            Environment.SetEnvironmentVariable("VALSANO_GPS", null);
            await Task.Delay(300);   // a tapped popup button finishes its highlight before the next app starts
            await base.DisposeAsync();
        }

        // A pull on whichever list is on screen: the store list, or the empty pane in its place.
        static void Pull()
        {
            // Only visible views are considered; a ListView is refreshed through BeginRefresh,
            // otherwise the first visible RefreshView is set refreshing, and First throws if
            // neither is on screen.
            var views = Screen.All(Screen.Current).OfType<View>().Where(v => v.IsVisible).ToList();
            var list = views.OfType<ListView>().FirstOrDefault();
            if (list != null) list.BeginRefresh(); else views.OfType<RefreshView>().First().IsRefreshing = true;
        }

        // Taps once the words are on screen again: the list is rebuilt each time its page shows again.
        async Task<string> TapAgain(string words, string expect)
        {
            // Retries the tap up to 50 times, 100 ms apart (about five seconds), then checks the
            // expected text either way, so a tap that never lands fails in Shows.
            for (int i = 0; i < 50 && !Screen.Tap(words); i++) await Task.Delay(100);
            return await Shows(expect);
        }

        async Task<string> Detail(string store, string expect)
        {
            // Menu waits for the store's name, so the list has loaded before the tap.
            await Menu("Locations", store);
            return await Tap(store, expect);
        }

        [Fact]
        public async Task BrowserListsAllStoresNearestFirstAndSearchNarrowsThem()
        {
            // From the Houston position Riverside comes first with its 0.7 mi distance, and the
            // pattern requires the other stores in exactly this order, with Montreal last.
            Environment.SetEnvironmentVariable("VALSANO_GPS", Houston);
            string list = await Menu("Locations", "Montreal");
            Assert.Matches(@"Riverside[^\n]*0\.7 mi[\s\S]*Old Town[\s\S]*Lakeside[\s\S]*Midtown[\s\S]*Montreal", list);
            Assert.True(Screen.Type("Search", "dallas"));
            string found = await Shows("Search for ZENVARIX locations: dallas");
            Assert.Contains("Midtown", found);
            Assert.DoesNotContain("Riverside", found);
            Assert.True(Screen.Type("Search", "zzz"));
            await Shows("Search result returned no locations.");
        }

        [Fact]
        public async Task MapShowsPinsAndTappingOneOpensThatStore()
        {
            await Menu("Locations", "Montreal");
            // The map labels each pin as (pin) plus the store name and shows the list icon for
            // switching back; tapping a pin's store opens that store's detail.
            string map = await Tap("icon_map", "(pin) Montreal");
            Assert.Contains("(pin) Riverside", map);
            Assert.Contains("icon_list", map);
            string detail = await Tap("Montreal", "514-555-0163");
            Assert.Contains("== Montreal ==", detail);
        }

        [Fact]
        public async Task AServerErrorIsShownAndPullToRefreshLoadsTheStores()
        {
            await Shows("Summer Stout Challenge");                        // the home page has loaded
            // Disposing the server before Locations opens makes the store load fail; after the
            // alert, a new server is started on the same EndPoint and a pull must reload the list.
            await Server.DisposeAsync();
            await Menu("Locations", "An unknown network error occurred");
            await Tap("GOT IT", "Locations");
            Server = CellarServer.Start(EndPoint);
            Pull();
            await Shows("Riverside");
        }

        [Fact]
        public async Task PickerFromTheMenuSetsTheCurrentStoreAndStorePagesReload()
        {
            await Menu("Choose a Location", "Midtown");
            await Tap("Midtown", "HomePage");
            Assert.Equal(2, App.currentStoreId);
            await Menu("Find a Beer", "Midtown Beers");

            ((MasterDetailPage)App.MainPage).IsPresented = true;
            // The header's store entry reopens the picker; choosing Riverside there must reload
            // the store pages, which shows as the beers page now titled for Riverside, and must
            // save the name under the CurrentStore preferences.
            await Tap("Midtown", "Riverside");
            await Tap("Riverside", "Riverside Beers");
            Assert.Equal("Riverside", Preferences.Get("CurrentStoreName", "", "CurrentStore"));
        }

        [Fact]
        public async Task StoreDetailShortcutsHandTheStoreToTheDevice()
        {
            await Detail("Old Town", "512-555-0119");
            // Each shortcut is checked through what the device APIs last received: map options and
            // location for directions, a tel: URI for the call, the recipient for e-mail, and the
            // two-line address on the clipboard after the address is tapped.
            Screen.Tap("DIRECTIONS");
            await Until(() => Xamarin.Essentials.Map.LastOptions?.Name == "Taproom Hall Old Town", "no directions");
            Assert.Equal(30.2672, Xamarin.Essentials.Map.LastLocation.Latitude);
            Screen.Tap("CALL");
            await Until(() => Launcher.LastUri == "tel:512-555-0119", "no call");
            Screen.Tap("EMAIL");
            await Until(() => Email.LastMessage?.To.Single() == "oldtown@zenvarix.example", "no e-mail");
            Screen.Tap("88 Market Square");
            await Until(() => Clipboard.GetTextAsync().Result == "88 Market Square\nAustin, TX 78701", "address not copied");
        }

        [Fact]
        public async Task OnlyAnOpenStoreIsSetAsCurrentFromTheDetailPage()
        {
            // Lakeside, not open yet, offers no set-as-current button; Old Town does, and using it
            // must make Old Town current with id 3 and name it in the menu.
            Assert.DoesNotContain("SET AS CURRENT STORE", await Detail("Lakeside", "Coming Spring"));
            ValsaNo.Host.Program.Back();
            await Tap("Old Town", "512-555-0119");
            await Tap("SET AS CURRENT STORE", "Old Town is now your current store.");
            Assert.Equal(3, App.currentStoreId);
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            await Shows("Old Town");
        }

        [Fact]
        public async Task OrderOnlineOpensThePlainLinkOrTheMembersLinkOrSaysItFailed()
        {
            // Three outcomes from one detail page: declining sign-in opens the plain link, signing
            // in adds the card number, and with the server gone the button reports an error.
            await Detail("Riverside", "ORDER ONLINE");
            await Tap("ORDER ONLINE", "Would you like to sign in");
            Screen.Tap("NO THANKS");
            await Until(() => Browser.LastUri == "https://order.zenvarix.example/riverside", "plain ordering link not opened");

            await SignIn();
            Screen.Tap("ORDER ONLINE");
            await Until(() => Browser.LastUri == "https://order.zenvarix.example/riverside?loyaltyCard=60000123450001", "member's link not opened");

            await Server.DisposeAsync();
            Server = null;
            await Tap("ORDER ONLINE", "An unexpected error occured while trying to create your online order");
        }

        [Fact]
        public async Task DeliveryOpensTheOnlyServiceOrOffersAChoice()
        {
            // Midtown has one delivery service, so its link opens directly; Riverside has several,
            // so a choice screen shows only the logos of its services, and tapping one opens that
            // service's link.
            await Detail("Midtown", "DELIVERY");
            Screen.Tap("DELIVERY");
            await Until(() => Browser.LastUri == "https://grubhub.example/restaurant/zenvarix-midtown", "the one service not opened");

            ValsaNo.Host.Program.Back();
            await TapAgain("Riverside", "DELIVERY");
            string choice = await Tap("DELIVERY", "How would you like your order delivered?");
            Assert.Contains("UE_logo", choice);
            Assert.DoesNotContain("GH_logo", choice);
            Screen.Tap("DD_logo");
            await Until(() => Browser.LastUri == "https://doordash.example/store/zenvarix-riverside", "chosen service not opened");
        }

        [Fact]
        public async Task NearbyStorePromptOnResumeChangesTheStore()
        {
            // Midtown is made current first, and the Houston position then puts Riverside near;
            // the sleep and resume cycle must raise the prompt, and accepting it makes Riverside,
            // id 1, current.
            await Menu("Choose a Location", "Midtown");
            await Tap("Midtown", "HomePage");
            Environment.SetEnvironmentVariable("VALSANO_GPS", Houston);
            App.SendSleep();
            App.SendResume();
            await Shows("Would you like to change your current store to Riverside now?");
            await Tap("CHANGE IT!", "HomePage");
            Assert.Equal(1, App.currentStoreId);
        }

        [Fact]
        public async Task NearbyStorePromptOnlyWhenTheCurrentStoreIsFarAndAnotherNear()
        {
            // Neither resume may prompt: at Houston the current store is itself near, and at the
            // second position no store is near; two-second waits give any prompt time to appear
            // before the popup stack is checked.
            await Menu("Choose a Location", "Riverside");
            await Tap("Riverside", "HomePage");
            Environment.SetEnvironmentVariable("VALSANO_GPS", Houston);
            App.SendResume();                                             // the current store is near
            await Task.Delay(2000);
            Environment.SetEnvironmentVariable("VALSANO_GPS", "40.71,-74.0");
            App.SendResume();                                             // no store is near
            await Task.Delay(2000);
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Environment.SetEnvironmentVariable("VALSANO_GPS", "32.78,-96.80");
            // A newly started app runs the same check, and declining with NOT NOW must leave
            // Riverside, id 1, current.
            App = HostStart.Start();                                      // at start, the current store far and Midtown near
            await Shows("change your current store to Midtown now?");
            await Tap("NOT NOW", "HomePage");
            Assert.Equal(1, App.currentStoreId);
        }
    }
}
