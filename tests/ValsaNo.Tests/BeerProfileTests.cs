using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Host;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class BeerProfileTests : AppHarness
    {
        async Task<string> OpenProfile(string user = "jane@zenvarix.example", string password = "Hoppy2024!")
        {
            await SignIn(user, password);
            await Menu("Beer Profile", "Member Since");
            return await Loaded();
        }

        // Waits until the profile's sections have loaded; returns the screen.
        static async Task<string> Loaded()
        {
            // The view model comes from the current page, so this must run while the Beer Profile
            // is on screen; on another page the cast throws.
            var vm = (ViewModels.BeerProfileViewModel)Screen.Current.BindingContext;
            // The loop ends after 150 × 100 ms = 15 s even if loading has not finished, and
            // returns whatever shows then.
            for (int i = 0; i < 150 && (vm.IsBusy || !vm.IsInitialized); i++) await Task.Delay(100);
            return Screen.Dump();
        }

        // Lets the page's last background work end before the next test starts another app.
        public override async Task DisposeAsync()
        {
            // With the harness's own wait, 1 s passes in all before the server is disposed.
            await Task.Delay(500);
            await base.DisposeAsync();
        }

        static void Back() => ValsaNo.Host.Program.Back();

        // Drags the leaderboard carousel sideways, as a finger would.
        static void SwipeLeaderboard(double totalX)
        {
            // Takes the first view on the current page that has a pan recognizer, and the tests
            // rely on that view being the carousel.
            var carousel = Screen.All(Screen.Current).OfType<View>().First(v => v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
            var pan = carousel.GestureRecognizers.OfType<PanGestureRecognizer>().First();
            pan.SendPanStarted(carousel, 1);
            // A negative totalX drags toward the next board, from Midtown to Riverside and then to
            // Global; a positive one drags back.
            pan.SendPan(carousel, totalX, 0, 1);
            pan.SendPanCompleted(carousel, 1);
        }

        [Fact]
        public async Task ProfileShowsStatsChallengesLastBeersAndTopStyles()
        {
            string dump = await OpenProfile();
            Assert.Contains("Jane Porter", dump);
            // The value sits on the line above its label; removing \r lets the check hold for
            // either line ending.
            Assert.Contains("6\nUnique Beers", dump.Replace("\r", ""));
            Assert.Contains("Summer Stout Challenge", dump);
            Assert.Contains("1 Completed", dump);
            Assert.DoesNotContain("No badges earned yet", dump);
        }

        [Fact]
        public async Task SwipingTheLeaderboardMovesBetweenBoardsAndAReloadKeepsTheBoard()
        {
            await SignIn();
            await SetCurrentStore("Midtown");
            await Menu("Beer Profile", "Midtown Leaderboard");
            await Loaded();
            SwipeLeaderboard(-400);
            await Shows("Riverside Leaderboard");
            // Signing in again makes the profile reload; the board shown must stay Riverside
            // instead of going back to the current store's Midtown board.
            await SignIn();
            await Task.Delay(1500);   // the profile reloads for the member signed in, then settles its carousel
            Assert.Contains("Riverside Leaderboard", await Loaded());
            SwipeLeaderboard(-400);
            await Shows("Global Leaderboard");
            SwipeLeaderboard(400);
            await Shows("Riverside Leaderboard");
        }

        [Fact]
        public async Task StatsAndStylesDrillDownToTheirLists()
        {
            await OpenProfile();
            await Tap("Locations", "Old Town");
            Back();
            await Tap("Unique Beers", "Unique Beers Tried");
            await Shows("Weissbrau Hefeweizen");
            Back();
            await Tap("Belgian Tripel", "Belgian Tripel History");
            await Shows("Abbey Gold Tripel");
        }

        [Fact]
        public async Task BadgeDetailShowsItsTierAndContributingItems()
        {
            await OpenProfile();
            await Tap("Recently Earned", "Road Tripper");
            await Tap("Foodie", "Snacker Achieved On");
            await Tap("View Contributing Items", "Foodie Contributions");
            await Tap("Cellar Burger", "Food Details");
            // Three steps back lead from the food details past the contributions and the Foodie
            // badge to the recently earned list, where Style Hunter is.
            Back(); Back(); Back();
            await Tap("Style Hunter", "Curious Achieved On");
            await Tap("View Contributing Items", "Style Hunter Contributions");
            await Tap("Stout", "Stout Beers");
            await Shows("Imperial Darkness");
        }

        [Fact]
        public async Task ChallengeItemsOpenWhatTheirTypeNames()
        {
            await OpenProfile();
            await Tap("Around the World", "Beers from five countries");
            await Tap("How it works", "Order beers from five different countries");
            Back();
            await Tap("Starters", "Loaded Nachos");
            Back();
            await Tap("Earn a badge", "Style Hunter");
            // Two steps back leave the badge and the challenge, returning to the profile for the
            // next challenge.
            Back(); Back();
            await Tap("Summer Stout Challenge", "Try three stouts");
            await Tap("Reward: Stout glass", "Available Rewards");
        }

        [Fact]
        public async Task EditProfileFromTheBeerProfileSavesToTheServer()
        {
            await OpenProfile();
            await Tap("Edit Profile", "Edit Profile");
            await Shows("Porter");
            // Type gives false when no entry carries that placeholder, so the assert catches a
            // missing field.
            Assert.True(Screen.Type("First Name", "Janet"));
            await Tap("SAVE", "Your Profile was updated successfully!");
            // The saved name is read through the app's own service rather than from the screen, so
            // the check shows what the server holds.
            var profile = await new Services.LoyaltyService().GetProfileAsync(true);
            Assert.Equal("Janet Porter", profile.fullName);
        }

        [Fact]
        public async Task AMemberWithNothingYetSeesEachSectionsEmptyText()
        {
            string dump = await OpenProfile("maria@zenvarix.example", "Lager4Life!");
            Assert.Contains("No styles ordered", dump);
            Assert.Contains("No badges earned yet", dump);
            Assert.Contains("No challenges found", dump);
            Assert.Contains("No recent beers found", dump);
        }

        [Fact]
        public async Task WithTheServerGoneSectionsSayTheyCouldNotLoad()
        {
            await SignIn();
            await Server.DisposeAsync();
            // Null tells the harness's DisposeAsync that no server is left to dispose.
            Server = null;
            // Signing in happened before the server went; each section must then show its own
            // failure text.
            await Menu("Beer Profile", "Member Since");
            string dump = await Loaded();
            Assert.Contains("Unable to load challenges", dump);
            Assert.Contains("Unable to load your badges", dump);
            Assert.Contains("Leaderboard not currently available", dump);
        }
    }
}
