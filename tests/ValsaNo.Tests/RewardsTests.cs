/*
 * Drives the loyalty rewards screens and the landscape check-in card through the shared app
 * harness, with one scenario per test. Each step opens a menu item or taps a label, passes the
 * text it waits for, and then asserts on the screen text that comes back. Tests change the
 * orientation, the fake GPS environment variable and network access, so DisposeAsync puts all
 * three back before the base harness tears down.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ValsaNo.Host;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class RewardsTests : AppHarness
    {
        /// <summary>
        /// Formats today shifted by the given number of days. Day(21, "MMM d, yyyy") is the short
        /// date three weeks ahead that a reward's expiry line must show, and negative values give
        /// the past day headings.
        /// </summary>
        static string Day(int days, string format) => DateTime.Today.AddDays(days).ToString(format);

        static void Turn(DisplayOrientation orientation) => HostStart.Rotate(orientation);

        // Turns the phone back and lets taps still animating (popup buttons) end before the next app starts.
        public override async Task DisposeAsync()
        {
            await Task.Delay(300);
            Turn(DisplayOrientation.Portrait);
            // Clears the fake location and restores Wi-Fi internet so that a test which set either
            // one cannot pass it on to the next test; the base teardown runs last.
            Environment.SetEnvironmentVariable("VALSANO_GPS", null);
            Connectivity.SetNetworkAccess(NetworkAccess.Internet, ConnectionProfile.WiFi);
            await base.DisposeAsync();
        }

        [Fact]
        public async Task RewardsLoadOnSignInWithGroupsExpiryAndTheStoresLegalText()
        {
            await SetCurrentStore("Riverside");
            await Menu("My Rewards", "must be signed into your loyalty account to view your rewards");
            await Tap("GOT IT", "Loyalty Member Login");
            string page = await LogIn("jane@zenvarix.example", "Hoppy2024!", "Available Rewards");
            foreach (string text in new[] { "Jane Porter", "60000 1234 50001", "3 Tokens", "Upcoming Rewards",
                                            "Free Pint | A pint on us | 1840 | / | 2000 | points",
                                            $"Birthday Burger | Happy birthday! | Expires {Day(21, "MMM d, yyyy")}",
                                            "Rewards expire 90 days after they are earned." })
                Assert.Contains(text, page);
            Assert.True(page.IndexOf("Upcoming Rewards") < page.IndexOf("Available Rewards"));
        }

        [Fact]
        public async Task RewardsReloadForTheNextMemberAndAnOfflinePullIsRefused()
        {
            await SignIn();
            await Menu("My Rewards", "Jane Porter");
            await SignIn("sam@zenvarix.example", "MaltLover99");
            string page = await Shows("Sam Brewer");
            Assert.Contains("Free Pint | A pint on us | 920 | / | 2000", page);
            Assert.DoesNotContain("Available Rewards", page);

            // With the network off, a pull-to-refresh is started on the first ListView found on
            // the current screen, and the page must refuse it with the connection message.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            Screen.All(Screen.Current).OfType<ListView>().First().BeginRefresh();
            await Shows("An internet connection is required to refresh the rewards status.");
        }

        [Fact]
        public async Task HistoryGroupsTransactionsByDayNewestFirst()
        {
            await SignIn();
            await Menu("My Rewards", "Jane Porter");
            string page = await Tap("REWARD TRANSACTIONS", "Reward Redeemed");

            int[] order = new[] { Day(-1, "dddd, MMMM d, yyyy"), "Cellar Burger", "Bayou Bend IPA", Day(-3, "dddd, MMMM d, yyyy"),
                                  "Black Anchor Stout", Day(-8, "dddd, MMMM d, yyyy"), Day(-30, "dddd, MMMM d, yyyy"), "Free Pint -2000 points" }
                .Select(t => page.IndexOf(t)).ToArray();
            // Each text's position in the page must rise in list order. The check order[0] >= 0
            // proves the first heading exists. Any text that is missing later gives -1, which
            // sorts to the front and breaks the equality. Day(-1, ...) is yesterday's full
            // heading, so the newest day must come first.
            Assert.True(order[0] >= 0 && order.SequenceEqual(order.OrderBy(i => i)), page);
        }

        [Fact]
        public async Task MemberWithNothingYetSeesNoRewardGroupsAndNoTransactions()
        {
            await SignIn("maria@zenvarix.example", "Lager4Life!");
            string page = await Menu("My Rewards", "Maria Lopez");
            Assert.DoesNotContain("Upcoming Rewards", page);
            Assert.DoesNotContain("Available Rewards", page);
            await Tap("REWARD TRANSACTIONS", "No loyalty transactions found for your account.");
        }

        [Fact]
        public async Task TurningThePhoneOpensCheckInAtTheClosestStoreWithAKeptCodeAndCountdown()
        {
            Environment.SetEnvironmentVariable("VALSANO_GPS", "29.76,-95.36");
            await SignIn();
            Turn(DisplayOrientation.Landscape);
            await Shows("Riverside");

            await Tap("CHECK IN", "Show this code to your server at Riverside");
            string card = await Tap("GOT IT", "Check In code expires in 1:5");
            // Picks the line made of exactly six capitals or digits, allowing a trailing carriage
            // return that Trim removes; if nothing matches, the result is an empty string and the
            // next assertion fails.
            string code = Regex.Match(card, @"^[A-Z0-9]{6}\r?$", RegexOptions.Multiline).Value.Trim();
            Assert.NotEmpty(code);

            // Turning back to portrait and then to landscape again must reopen the card with the
            // same code, not a new one.
            Turn(DisplayOrientation.Portrait);
            Turn(DisplayOrientation.Landscape);
            Assert.Contains(code, await Shows("Check In code expires in"));
        }

        [Fact]
        public async Task CheckInSignsInFromTheCardThenOffersAStoreWhenNoneIsKnown()
        {
            Turn(DisplayOrientation.Landscape);
            await Tap("SIGN IN TO CHECK IN", "Loyalty Member Login");
            await LogIn("jane@zenvarix.example", "Hoppy2024!", "CHOOSE LOCATION");
            await Tap("CHOOSE LOCATION", "Midtown");
            string page = await Tap("Midtown", "[CHECK IN]");
            Assert.Contains("Midtown", page);

            // A check-in that gets no code gives the button back.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            await Tap("CHECK IN", "Unable to check in with local store");
            await Tap("GOT IT", "[CHECK IN]");
            // Full opacity shows the button is usable again after the failed check-in.
            Assert.Equal(1, ((Button)Screen.Find("CHECK IN")).Opacity);
        }
    }
}
