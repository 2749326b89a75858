/*
 * Drives the running app's home page through its tiles, alert popups, menu header, ordering
 * prompts and dev tools, reading each result from the rendered screen text. Every test starts only
 * after InitializeAsync has waited for the home content. Store, Home, Opened and SignInOnPage are
 * steps shared by the tests: choosing a store through the menu, returning home, waiting for the
 * browser to receive a link, and filling the member login form.
 */
using System.Threading.Tasks;
using ValsaNo.Host;
using ValsaNo.Models;
using ValsaNo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class HomeTests : AppHarness
    {
        // The home page has loaded its tiles and alerts.
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await Shows("VIEW DETAILS");
        }

        public override async Task DisposeAsync()
        {
            await Task.Delay(1000);   // a tapped popup button and the loads a new store started finish before the next app starts
            await base.DisposeAsync();
        }

        // Chooses the current store through the menu's location shortcut; the picker closes back to home.
        async Task Store(string name)
        {
            await Menu("Choose a Location", name);
            await Tap(name, "SEE THE DRAFTS");
        }

        // Back home through the menu; a tap made while the last page is still coming in is made again.
        async Task Home()
        {
            // Makes up to 20 tries, 300 ms apart (about six seconds), each opening the menu and
            // tapping Home, and stops as soon as home is on screen; the final Shows still fails
            // the test if home never appears.
            for (int i = 0; i < 20 && !Screen.Dump().Contains("SEE THE DRAFTS"); i++)
            {
                ((MasterDetailPage)App.MainPage).IsPresented = true;
                Screen.Tap("Home");
                await Task.Delay(300);
            }
            await Shows("SEE THE DRAFTS");
        }

        /// <summary>
        /// Polls until the last URL the app handed to Browser equals the expected one; on failure
        /// the message shows the URL that was opened instead.
        /// </summary>
        static Task Opened(string url) => Until(() => Browser.LastUri == url, $"{url} not opened, {Browser.LastUri} was");

        static void SignInOnPage()
        {
            // Both Type calls must succeed and LOGIN must be found, so a missing field fails here
            // rather than at a later wait.
            Assert.True(Screen.Type("1", "jane@zenvarix.example") && Screen.Type("2", "Hoppy2024!"));
            Assert.True(Screen.Tap("LOGIN"));
        }

        [Fact]
        public async Task MenuHeaderFollowsSignInStoreAndSignOut()
        {
            await Menu("Sign In / Register", "Loyalty Member Login");
            SignInOnPage();
            await Shows("MY REWARDS");
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            string menu = await Shows("60000 1234 50001");
            Assert.Contains("Jane Porter", menu);
            Assert.Contains("Choose a Location", menu);
            await Store("Riverside");
            await Menu("Food", "Lunch & Dinner");
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            Assert.Contains("Riverside", await Shows("Edit Profile"));
            await Tap("Settings", "SIGN OUT");
            await Tap("SIGN OUT", "Sign In / Register");
        }

        [Fact]
        public async Task TilesAlertsAndShortcutsDoWhatTheySay()
        {
            // Each alert is dismissed before the next is opened; every Tap pair names the button
            // pressed and the text the following screen must show.
            await Tap("DETAILS", "Every Tuesday at 8 PM");
            await Tap("GOT IT", "WHEN?");
            await Tap("WHEN?", "Happy hour runs from 3 to 6 PM");
            await Tap("GOT IT", "SHOP");
            Assert.True(Screen.Tap("SHOP"));
            await Opened("https://shop.zenvarix.example/");
            await Tap("Holiday hours this week", "All locations close at 8 PM");
            await Tap("OKAY", "SEE PROGRESS");
            // Without a signed-in member the progress tile offers login instead of the challenge;
            // signing in from there lands on the profile page, recognised by Member Since.
            await Tap("SEE PROGRESS", "must be logged in to see your personal challenge");
            await Tap("YES PLEASE", "Loyalty Member Login");
            SignInOnPage();
            await Shows("Member Since");
            await Home();
            await Tap("MY REWARDS", "ZENVARIX Rewards");
            await Home();
            await Tap("LOCATIONS", "Search for ZENVARIX locations");
        }

        [Fact]
        public async Task OrderOnlineOffersSignInThenOpensTheMembersOrderLink()
        {
            await Store("Riverside");
            // Choosing pickup leads to the sign-in offer; once signed in, the order link carries
            // the card number as a query parameter, and a second order goes on to the delivery
            // service choice.
            await Tap("START AN ORDER", "Would you like to have your order delivered?");
            await Tap("I'LL PICK UP", "Would you like to sign in to your loyalty account?");
            await Tap("LOG IN/SIGN UP", "Loyalty Member Login");
            SignInOnPage();
            await Opened("https://order.zenvarix.example/riverside?loyaltyCard=60000123450001");
            await Tap("START AN ORDER", "Would you like to have your order delivered?");
            await Tap("YES PLEASE", "How would you like your order delivered?");
        }

        [Fact]
        public async Task OrderingWithoutSignInOpensTheStoresPlainLink()
        {
            await Store("Riverside");
            await Tap("START AN ORDER", "Would you like to have your order delivered?");
            await Tap("I'LL PICK UP", "Would you like to sign in");
            Assert.True(Screen.Tap("NO THANKS"));
            await Opened("https://order.zenvarix.example/riverside");
        }

        [Fact]
        public async Task DeliveryOpensTheOnlyServiceOrSaysThereIsNone()
        {
            // With no store chosen, delivery and online ordering each report that they are
            // unavailable; once Midtown is chosen, delivery opens one service's link directly with
            // no choice screen.
            await Tap("ORDER NOW", "Sorry! Delivery is not available at this time.");
            await Tap("GOT IT", "START AN ORDER");
            await Tap("START AN ORDER", "Online Ordering is not currently available at this location.");
            await Tap("GOT IT", "ORDER NOW");
            await Store("Midtown");
            Assert.True(Screen.Tap("ORDER NOW"));
            await Opened("https://grubhub.example/restaurant/zenvarix-midtown");
        }

        [Fact]
        public async Task GivesBackAsksForAStoreThenShowsOnlyItsDrafts()
        {
            // Without a current store the drafts tile asks for one; choosing Riverside in the
            // picker that follows must list only Riverside's beers, so a beer from another store
            // must be absent.
            await Tap("SEE THE DRAFTS", "You must have a location selected");
            await Tap("YES PLEASE", "Riverside");
            string drafts = await Tap("Riverside", "Bayou Bend IPA");
            Assert.Contains("Riverside Beers", drafts);
            Assert.DoesNotContain("Old Mill Porter", drafts);
        }

        [Fact]
        public async Task AnItemWithNoPageLeavesTheMenuUsable()
        {
            await ((MainPage)App.MainPage).NavigateFromMenu(MenuItemType.Login);
            await Menu("Events", "You must have a location set");
        }

        [Fact]
        public async Task DevToolsShowWhenDevModeIsOnAndClose()
        {
            // Dev tools start hidden; typing dev as the user name and holding LOGIN for 3.5
            // seconds turns dev mode on, and two back steps then return home, where the dev icon
            // now shows.
            Assert.DoesNotContain("icon_dev", Screen.Dump());
            await Tap("SIGN IN OR JOIN", "Loyalty Member Login");
            Assert.True(Screen.Type("1", "dev") && Screen.Hold("LOGIN", 3500));
            await Shows("Dev Mode Enabled");
            ValsaNo.Host.Program.Back();
            ValsaNo.Host.Program.Back();
            await Tap("icon_dev", "ZENVARIX App Dev Tools");
            await Tap("icon_close", "SEE THE DRAFTS");
        }
    }
}
