using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ValsaNo.Host;
using ValsaNo.Models;
using ValsaNo.Models.BeerFilterDefinitions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class BeerTests : AppHarness
    {
        /// <summary>
        /// These are characters drawn by the icon font; the screen dump holds them as they are, so
        /// tests tap icons and read rating marks by them.
        /// </summary>
        const string Up = "\uF164", Down = "\uF165", SearchIcon = "\uF002", ClearIcon = "\uF00D";

        // Find a Beer with no store yet: the page asks for one and the picker's choice lists its beers.
        async Task<string> FindABeer(string store = "Riverside", string expect = "Abbey Gold Tripel")
        {
            // With no store set, the page first asks for one; GOT IT opens a store picker, and
            // picking a store lists its beers.
            await Menu("Find a Beer", "You must have a location set to view the local beer inventory.");
            await Tap("GOT IT", store);
            await Tap(store, $"{store} Beers");
            string list = await Shows(expect);
            await Task.Delay(1500);   // the store change and the page's appearing each load the list: both end, as the host settles
            return list;
        }

        // Loads still running (a profile's sections, a list) finish before the server goes.
        public override async Task DisposeAsync()
        {
            // With the harness's own wait, loads get 1.5 s in all to end.
            await Task.Delay(1000);
            await base.DisposeAsync();
        }

        /// <summary>
        /// Builds an HttpClient carrying the signed-in member's access token and card number; a
        /// member must be signed in, and the caller disposes the client.
        /// </summary>
        static HttpClient Member()
        {
            var http = new HttpClient();
            http.DefaultRequestHeaders.Add("access-token", UserAuthority.Current.Token.accessToken);
            http.DefaultRequestHeaders.Add("client-id", UserAuthority.Current.Token.cardNumber);
            return http;
        }

        [Fact]
        public async Task FindABeerAsksForAStoreThenListsItsBeersByNameWithPrices()
        {
            string list = await FindABeer();
            // The list is in name order, and each pair is checked by where the names first occur
            // in the dump.
            Assert.True(list.IndexOf("Abbey Gold Tripel") < list.IndexOf("Bayou Bend IPA") && list.IndexOf("Tart Orchard Sour") < list.IndexOf("Weissbrau Hefeweizen"));
            // A row holds the name, style, ABV, country, packages, a tag and the price range, here
            // $5.50 to $7.50.
            Assert.Contains("- Bayou Bend IPA | IPA | 6.8% ABV | USA | Draft 16oz, Draft 10oz | Just Tapped! | $5.50 - $7.50", list);
            Assert.Contains("Lone Cypress Pale Ale | Pale Ale | 5.4% ABV | USA | Draft 16oz, 12oz Can | ZENVARIX Gives Back! | $5.00 - $6.50", list);
        }

        [Fact]
        public async Task AStoreThatHidesPricesListsNoneAndAStoreChangeReloadsTheList()
        {
            // Midtown hides prices, so no dollar sign may appear in its list.
            string list = await FindABeer("Midtown", "Agave Lager");
            Assert.DoesNotContain("$", list);
            await SetCurrentStore("Riverside");
            await Menu("Find a Beer", "Riverside Beers");
            // After the current store changes, reopening the page lists Riverside's beers with
            // prices; a beer with one package shows one price, not a range.
            Assert.Contains("Farmhouse Mystery | Saison | 6.5% ABV | Unknown | 750ml Bottle | $16.00", await Shows("Farmhouse Mystery"));
        }

        [Fact]
        public async Task PackageTabsNarrowTheListAndDraftsHidePrices()
        {
            await FindABeer();
            // The drafts tab keeps only draft packages in each row and shows no prices.
            string drafts = await Tap("DRAFTS", "- Abbey Gold Tripel | Belgian Tripel | 9.5% ABV | Belgium | Draft 10oz");
            Assert.DoesNotContain("Nut Brown Ale", drafts);
            Assert.DoesNotContain("$", drafts);
            string bottles = await Tap("BOTTLES", "Abbey Gold Tripel | Belgian Tripel | 9.5% ABV | Belgium | 12oz Bottle | $10.00");
            Assert.DoesNotContain("Bavarian Sun Pilsner", bottles);
            await Tap("ALL", "Bavarian Sun Pilsner");
        }

        [Fact]
        public async Task SearchNarrowsTheListAndClearingRestoresIt()
        {
            await FindABeer();
            await Tap(SearchIcon, "Search beers");
            // Upper-case text must still find both stouts; Gone first waits for the IPA to leave
            // the list.
            Assert.True(Screen.Type("Search beers", "STOUT"));
            string found = await Gone("Bayou Bend IPA");
            Assert.Contains("Black Anchor Stout", found);
            Assert.Contains("Imperial Darkness", found);
            Assert.True(Screen.Type("Search beers", "zzz"));
            // Text that matches nothing shows the empty-filter message instead of an empty list.
            await Shows("No beers match the active filter settings.");
            await Tap(ClearIcon, "Bayou Bend IPA");
        }

        [Fact]
        public async Task FilterDrawerNarrowsShowsTheCountIsSavedAndClears()
        {
            await FindABeer();
            await Tap("Filter", "Country of Origin");
            await Tap("Color", "Clear Color Filter");
            await Tap("Dark", "Dark");
            // Back on the category list, Color shows how many of its options are chosen.
            Assert.Contains("- Color | 1", await Tap("Back to Filters", "My Ratings"));
            Assert.Equal("icon_filter_active_1.png", ((FileImageSource)Screen.Current.ToolbarItems[0].IconImageSource).File);
            // Tapping Filter again closes the drawer, and the list then drops beers that are not
            // dark.
            Assert.True(Screen.Tap("Filter"));
            string dark = await Gone("Bayou Bend IPA");
            Assert.Contains("Old Mill Porter", dark);

            // Starting the app again in the same data folder must bring the dark-only choice back.
            App = HostStart.Start();   // the app starts again: the choice comes back
            string restored = await Menu("Find a Beer", "Imperial Darkness");
            Assert.Contains("Black Anchor Stout", restored);
            Assert.DoesNotContain("Abbey Gold Tripel", restored);
            await Tap("Filter", "Clear Filters");
            // Clear Filters removes the choice; Gone confirms the Color count is gone before the
            // drawer is closed.
            Assert.True(Screen.Tap("Clear Filters"));
            await Gone("Color | 1");
            Assert.True(Screen.Tap("Filter"));
            await Shows("Abbey Gold Tripel");
        }

        [Fact]
        public async Task TappingABeerShowsItsPackagesWithPrices()
        {
            await FindABeer();
            string detail = await Tap("Black Anchor Stout", "Beer Details");
            // The lines after the name give the beer's details, then each package with its price;
            // \r is removed so the checks hold for either line ending.
            Assert.Contains("Harbour Lights\nStout\n4.2% ABV\nIreland", detail.Replace("\r", ""));
            Assert.Contains("Packages\nDraft 16oz\n$7.00\n12oz Bottle\n$6.00", detail.Replace("\r", ""));
        }

        [Fact]
        public async Task ASubListDetailShowsThePastPurchases()
        {
            await SignIn();
            await Menu("Beer Profile", "Belgian Tripel");
            // Taps every 500 ms, at most 20 times (10 s), until the Unique Beers list opens.
            for (int i = 0; i < 20 && !Screen.Dump().Contains("Unique Beers Tried"); i++) { Screen.Tap("Unique Beers"); await Task.Delay(500); }   // a busy profile ignores the tap
            // The trailing separator matches the list row rather than other text carrying the
            // beer's name.
            await Shows("Bayou Bend IPA | ");
            string detail = await Tap("Bayou Bend IPA", "Your Purchases");
            // A beer opened from this list shows the member's past purchases by package.
            Assert.Contains("Your Purchases\nDraft 16oz\n", detail.Replace("\r", ""));
            Assert.Contains("Draft 10oz", detail);
        }

        [Fact]
        public async Task AShakeOpensARandomBeerPreferringUntriedOnes()
        {
            await SignIn();
            await FindABeer();
            string[] tried = { "Bayou Bend IPA", "Black Anchor Stout", "Weissbrau Hefeweizen", "Red Canyon Amber", "Abbey Gold Tripel", "Imperial Darkness" };
            // A reading of 3 on each axis counts as a shake and opens a Random Beer page.
            Accelerometer.Raise(new System.Numerics.Vector3(3, 3, 3));
            for (int i = 0; i < 4; i++)
            {
                string beer = await Shows("Packages");
                Assert.Contains("Random Beer", beer);
                Assert.DoesNotContain(tried, t => beer.Contains(t));
                Accelerometer.Raise(new System.Numerics.Vector3(3, 3, 3));
                await Task.Delay(500);
            }
        }

        [Fact]
        public async Task AnOfflineShakeFindsNoBeerAndASignOutAfterItStillWorks()
        {
            await SignIn();
            await SetCurrentStore("Riverside");
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            try
            {
                Accelerometer.Raise(new System.Numerics.Vector3(3, 3, 3));
                await Shows("GOT IT");
                // Taps GOT IT until four polls in a row (2 s) find none, since more than one popup
                // can show.
                for (int quiet = 0; quiet < 4; await Task.Delay(500))   // the offline popup closes the page; each failed load shows its own
                    quiet = Screen.Tap("GOT IT") ? 0 : quiet + 1;
            }
            finally { Connectivity.SetNetworkAccess(NetworkAccess.Internet, ConnectionProfile.WiFi); }
            // Signing out must still work after the offline shake.
            await Menu("Settings", "SIGN OUT");
            await Tap("SIGN OUT", "You've been logged out of your loyalty account");
        }

        [Fact]
        public async Task SignedInTheListShowsRatingsAndADislikeIsSavedOnTheServer()
        {
            await SignIn();
            // Signed in, each row shows the member's rating mark after the name; Jane has liked
            // this beer.
            Assert.Contains($"- Bayou Bend IPA | {Up} | IPA", await FindABeer());
            await Tap("Bayou Bend IPA", "My rating: 1");
            await Tap("[Dislike]", "My rating: -1");
            ValsaNo.Host.Program.Back();
            await Shows($"- Bayou Bend IPA | {Down} | IPA");
            using var http = Member();
            // The server keeps ratings by beer id; 101 is this beer, as the tasting-note address
            // below also shows.
            Assert.Contains("\"101\":-1", await http.GetStringAsync(EndPoint + "/Loyalty/Beers/Ratings"));
        }

        [Fact]
        public async Task TastingNotesLoadTheSavedNoteAndSaveAnEdit()
        {
            await SignIn();
            await FindABeer();
            await Tap("Bayou Bend IPA", "Beer Details");
            // The note already saved on the server shows when the page opens.
            await Tap("Tasting Notes", "Big grapefruit nose");
            Assert.True(Screen.Type("1", "Piney, would order again."));
            await Tap("SAVE NOTE", "Beer Details");
            using var http = Member();
            Assert.Contains("Piney, would order again.", await http.GetStringAsync(EndPoint + "/Loyalty/Beers/101/TastingNotes"));

            // A note that cannot be loaded is not offered blank for saving over the stored one.
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            // Offline, the page shows the load error and offers no SAVE NOTE.
            try { Assert.DoesNotContain("SAVE NOTE", await Tap("Tasting Notes", "unable to load the tasting note")); }
            finally { Connectivity.SetNetworkAccess(NetworkAccess.Internet, ConnectionProfile.WiFi); }
        }

        [Fact]
        public async Task SignedOutRatingAndTastingNotesAskToSignIn()
        {
            await FindABeer();
            await Tap("Bayou Bend IPA", "Beer Details");
            await Tap("[Like]", "You must be signed in with your rewards account to save beer ratings");
            // Declining to sign in leaves the rating at 0.
            await Tap("NOT NOW", "My rating: 0");
            await Tap("Tasting Notes", "You must be signed in with your rewards account to view saved tasting notes.");
        }

        [Fact]
        public async Task AChallengeOpensASubListOfItsBeersWithoutAStore()
        {
            await SignIn();
            await Menu("Beer Profile", "Summer Stout Challenge");
            await Tap("Summer Stout Challenge", "Any other stout");
            await Tap("Any other stout", "Challenge Beers");
            string list = await Shows("Black Anchor Stout | Stout | 4.2% ABV | Ireland");
            Assert.Contains("Imperial Darkness | Stout", list);
            Assert.DoesNotContain("Bayou Bend IPA", list);
            // This list needs no store, so no prompt about a location may show.
            Assert.DoesNotContain("location", list);
        }

        [Fact]
        public async Task AStoreTheServerNoLongerHasShowsTheServersMessage()
        {
            // Preferences in the CurrentStore group are seeded with a store id the server does not
            // know, before the page opens.
            Preferences.Set("CurrentStoreID", 99, "CurrentStore");
            Preferences.Set("CurrentStoreName", "Uptown", "CurrentStore");
            await Menu("Find a Beer", "We couldn't find a store with the id 99.");
        }

        /// <summary>
        /// Origin doubles as the style id and gives the origin name Land plus its number. A rating
        /// above 0 marks a new arrival and one below 0 marks last call, so rating 1 gives new and
        /// not last call.
        /// </summary>
        static Beer Brew(string name, double abv, string color, int origin, int rating, params Package[] packages) =>
            new Beer { beerName = name, brewery = name + " Brewing", style = "Ale", styleId = origin, abv = abv, colorName = color, originId = origin, originName = "Land" + origin, ratingState = rating, isNewArrival = rating > 0, isLastCall = rating < 0, packages = packages.ToList() };

        /// <summary>
        /// A bought package gets today's date as its purchase date; the others have none.
        /// </summary>
        static Package Pack(int id, string name, bool draft, bool bought = false) =>
            new Package { packageId = id, packageName = name, isDraft = draft, datePurchased = bought ? System.DateTime.Today : (System.DateTime?)null };

        /// <summary>
        /// Applies one option's own pass rule to a beer.
        /// </summary>
        static bool Passes(BeerFilterOption option, Beer beer) => option.passFail(beer);

        [Fact]
        public void FilterRulesPassAndFailBeers()
        {
            // Light is 4.0% light, origin 2, liked, with a draft and a can; Dark is 10.0% dark,
            // origin 5, disliked, with two 22oz bottles, one of them bought; Plain is 5.9% amber,
            // origin 1, unrated, with one bottle.
            Beer Light() => Brew("Sun Lager", 4.0, "Light", 2, 1, Pack(1, "Draft 16oz", true), Pack(5, "12oz Can", false));
            Beer Dark() => Brew("Night Stout", 10.0, "Dark", 5, -1, Pack(4, "22oz Bottle", false), Pack(4, "22oz Bottle", false, bought: true));
            Beer Plain() => Brew("Plain Pale", 5.9, "Amber", 1, 0, Pack(3, "12oz Bottle", false));

            var abv = new ABVFilter(null, null).filterOptions;   // min <= abv < max
            // With min inclusive and max exclusive, 4.0 passes option 2 and not option 1, and 10.0
            // passes option 5 and not option 4, so each value sits on the lower bound of the
            // higher option.
            Assert.True(Passes(abv[2], Light()) && !Passes(abv[1], Light()) && Passes(abv[5], Dark()) && !Passes(abv[4], Dark()));
            var color = new ColorFilter(null, null).filterOptions;
            Assert.True(Passes(color[1], Light()) && !Passes(color[1], Dark()) && Passes(color[4], Dark()));
            var rating = new RatingFilter(null, null).filterOptions;
            // Options 1, 2 and 3 match the ratings 1, -1 and 0 of these beers.
            Assert.True(Passes(rating[1], Light()) && Passes(rating[2], Dark()) && Passes(rating[3], Plain()) && !Passes(rating[3], Light()));
            var newLast = new NewLastFilter(null, null).filterOptions;
            Assert.True(Passes(newLast[1], Light()) && !Passes(newLast[1], Dark()) && Passes(newLast[2], Dark()));
            var country = new CountryFilter(null, null).filterOptions;
            // Dark passes Ireland even though its origin name is Land5, so the match goes by
            // origin id, not by name.
            Assert.True(Passes(country.First(o => o.name == "Ireland"), Dark()) && !Passes(country.First(o => o.name == "Ireland"), Light()));
            // Options with a negative id are left out; the real countries come in name order.
            Assert.Equal(new[] { "Belgium", "England", "Germany", "Ireland", "Mexico", "USA" }, country.Where(o => o.id >= 0).Select(o => o.name));
            var sizes = new BottleSizeFilter(null, null).filterOptions;
            // Sizes match by package: option 1 passes the 12oz bottle but not Light's draft and
            // can, option 2 passes the 22oz bottles, and option 3 passes Light's packages.
            Assert.True(Passes(sizes[1], Plain()) && !Passes(sizes[1], Light()) && Passes(sizes[2], Dark()) && Passes(sizes[3], Light()));

            var loyalty = new LoyaltyFilter(null, null).filterOptions;
            Beer tried = Dark(), untried = Plain();
            // tried is set by hand after Brew; Plain keeps the default.
            tried.tried = true;
            Assert.True(Passes(loyalty[1], tried) && !Passes(loyalty[1], untried));
            Assert.True(Passes(loyalty[2], Plain()) && !Passes(loyalty[2], tried));

            var package = new PackageFilter(null, null).filterOptions[0];
            package.optionTapped.Execute(BeerPackageGroup.drafts);
            Beer mixed = Light();
            // The drafts group passes a beer with any draft package and sets each package's
            // IsAvailable, so Passes must run before those values are read.
            Assert.True(Passes(package, mixed) && !Passes(package, Plain()));
            Assert.Equal(new[] { true, false }, mixed.packages.Select(p => p.IsAvailable));

            var search = new SearchFilter(null, null);
            // Search text is trimmed and matched without regard to case, so "  night " finds Night
            // Stout.
            search.filterOptions[0].optionTapped.Execute("  night ");
            Assert.Equal(new[] { "Night Stout" }, search.FilterBeers(new[] { Light(), Dark(), Plain() }).Select(b => b.beerName));
            // "land1" matches only Plain's origin name Land1, so search also looks at origin
            // names.
            search.filterOptions[0].optionTapped.Execute("land1");
            Assert.Equal(new[] { "Plain Pale" }, search.FilterBeers(new[] { Light(), Dark(), Plain() }).Select(b => b.beerName));
        }

        [Fact]
        public void OptionsOfAFilterCombineAndClearAsTheirModeSays()
        {
            var beers = new[] { Brew("A", 3, "Light", 1, 0), Brew("B", 5, "Amber", 1, 0), Brew("C", 7, "Dark", 1, 0) };
            var abv = new ABVFilter(null, null);
            abv.filterOptions[1].optionTapped.Execute(null);
            abv.filterOptions[3].optionTapped.Execute(null);
            // With options 1 and 3 both chosen, A at 3% and C at 7% each pass one of them, while B
            // at 5% passes neither.
            Assert.Equal(new[] { "A", "C" }, abv.FilterBeers(beers).Select(b => b.beerName));   // multi-select: any selected option
            // Option 0 clears the chosen options, leaving the filter inactive and letting all
            // three beers through.
            abv.filterOptions[0].optionTapped.Execute(null);
            Assert.False(abv.isActive);
            Assert.Equal(3, abv.FilterBeers(beers).Count());

            var loyalty = new LoyaltyFilter(null, null);
            loyalty.filterOptions[1].optionTapped.Execute(null);
            loyalty.filterOptions[2].optionTapped.Execute(null);
            Assert.Equal(new[] { 1 }, loyalty.selectedOptions.Select(o => o.id));   // single selection keeps the last
            var restored = new LoyaltyFilter(null, null);
            // value carries the selection, and restoreValue rebuilds the same selection in a new
            // filter.
            restored.restoreValue.Execute(loyalty.value);
            Assert.Equal(new[] { 1 }, restored.selectedOptions.Select(o => o.id));
        }
    }
}
