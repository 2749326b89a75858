/*
 * Checks the food, wine and spirits, and events menus for chosen stores, covering hidden prices,
 * empty menus and adding an event to a calendar. AtStore reaches a menu item through its location
 * prompt, while SetStore sets the store beforehand. Calendar tests install a fresh
 * CalendarsImplementation in CrossCalendars.Current, and Added polls that instance for the event
 * the app writes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using ValsaNo.Host;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class MenusTests : AppHarness
    {
        // Opens a menu item with no store set, answers the location prompt and picks the store.
        async Task<string> AtStore(string item, string expect, string store = "Riverside")
        {
            await Menu(item, "GOT IT");
            await Tap("GOT IT", store);
            return await Tap(store, expect);
        }

        // Makes the store the current one from its page in Locations, then waits for the menu to name it.
        async Task SetStore(string store)
        {
            await SetCurrentStore(store);
            ((MasterDetailPage)App.MainPage).IsPresented = true;
            // The trailing newline matches the store name as a whole line of the dump, not as part
            // of a longer text such as a page title.
            await Shows(store + "\n");
        }

        [Fact]
        public async Task FoodMenusOpenOneCategoryAtATimeAndAnItemsDetail()
        {
            string menus = await AtStore("Food", "Brunch");
            Assert.Contains("Lunch & Dinner", menus);
            await Tap("Lunch & Dinner", "Mains");
            await Gone("Smoked Wings");   // the list opens its groups while it fades in, then closes them
            await Tap("Starters", "Smoked Wings");
            string mains = await Tap("Mains", "Cellar Burger");
            Assert.DoesNotContain("Smoked Wings", mains);
            string detail = await Tap("Cellar Burger", "Food Details");
            Assert.Contains("$15.50", detail);
            Assert.Contains("1240", detail);
        }

        [Fact]
        public async Task FoodHidesPricesTheStoreHidesAndEmptyNutrition()
        {
            // Midtown hides its prices and has no nutrition for the nachos, so neither the list
            // nor the detail shows the price, and the detail has no Calories line.
            await AtStore("Food", "Lunch & Dinner", "Midtown");
            await Tap("Lunch & Dinner", "Starters");
            await Gone("Loaded Nachos");
            string starters = await Tap("Starters", "Loaded Nachos");
            Assert.DoesNotContain("11.00", starters);
            string detail = await Tap("Loaded Nachos", "Food Details");
            Assert.DoesNotContain("11.00", detail);
            Assert.DoesNotContain("Calories", detail);
        }

        [Fact]
        public async Task WineAndSpiritsDropItemsWithoutPackagesAndOpenADetail()
        {
            await SetStore("Riverside");
            await Menu("Wine & Spirits", "Red Wine");
            // Items without packages are left out: the Reserve Chardonnay is missing among the
            // whites, and the spirits list holds neither wines nor the Highland Single Malt.
            await Gone("Riverbend Cabernet");
            string whites = await Tap("White Wine", "Coastline Sauvignon Blanc");
            Assert.DoesNotContain("Reserve Chardonnay", whites);
            string spirits = await Tap("Spirits", "Old Cask Bourbon");
            Assert.DoesNotContain("Coastline", spirits);
            Assert.DoesNotContain("Highland Single Malt", spirits);
            string detail = await Tap("Old Cask Bourbon", "Alcohol Details");
            Assert.Contains("Vanilla, caramel and oak.", detail);
        }

        [Fact]
        public async Task EventsShowUpcomingOnesByDayAndAddOneToTheCalendar()
        {
            // Assigning the static CrossCalendars.Current before Events opens makes the app use
            // this instance, whose single default calendar receives the event.
            var calendars = new CalendarsImplementation();
            CrossCalendars.Current = calendars;
            string events = await AtStore("Events", "Oktoberfest Kick-off");
            Assert.DoesNotContain("Stout Tasting", events);
            // Only upcoming events show, so the past tasting is absent; exactly two date headers
            // mean two days, and no slash between Firkin Friday and Trivia Night puts them under
            // the same day.
            Assert.Equal(2, Regex.Matches(events, @"\d\d/\d\d/\d\d").Count);
            Assert.Matches(@"Firkin Friday[^/]*Trivia Night", events);

            string detail = await Tap("Firkin Friday", "ADD TO CALENDAR");
            Assert.Contains("Bayou Bend IPA", detail);
            await Tap("ADD TO CALENDAR", "Event Added to Calendar!");
            var added = await Added(calendars, (await calendars.GetCalendarsAsync()).Single());
            Assert.Equal("Firkin Friday", added.Name);
            Assert.Equal(TimeSpan.FromHours(3), added.End - added.Start);
        }

        [Fact]
        public async Task AddToCalendarAsksWhichCalendarWhenThereAreSeveral()
        {
            var calendars = new CalendarsImplementation();
            // Calendars that cannot edit events are not offered, so Holidays is absent, and the
            // picker shows Work by its account name.
            var work = new Calendar { Name = "Work", AccountName = "office@zenvarix.example" };
            await calendars.AddOrUpdateCalendarAsync(work);
            await calendars.AddOrUpdateCalendarAsync(new Calendar { Name = "Holidays", CanEditEvents = false });
            CrossCalendars.Current = calendars;
            await AtStore("Events", "Trivia Night");
            await Tap("Trivia Night", "ADD TO CALENDAR");
            string picker = await Tap("ADD TO CALENDAR", "Select a Calendar");
            Assert.Contains("office@zenvarix.example", picker);
            Assert.DoesNotContain("Holidays", picker);

            await Tap("Work", "Event Added to Calendar!");
            Assert.Equal("Trivia Night", (await Added(calendars, work)).Name);
            // The calendar listed first must stay empty, which shows the event went only to the
            // chosen Work calendar.
            var phone = (await calendars.GetCalendarsAsync()).First();
            Assert.Empty(await calendars.GetEventsAsync(phone, DateTime.MinValue, DateTime.MaxValue));
        }

        [Fact]
        public async Task AddToCalendarSaysSoWhenNoCalendarIsEditable()
        {
            var calendars = new CalendarsImplementation();
            (await calendars.GetCalendarsAsync()).Single().CanEditEvents = false;
            CrossCalendars.Current = calendars;
            await AtStore("Events", "Vinyl Night", "Old Town");
            await Tap("Vinyl Night", "ADD TO CALENDAR");
            await Tap("ADD TO CALENDAR", "No editable calendars");
        }

        [Fact]
        public async Task AStoreWithoutWineEventsOrFoodSaysSo()
        {
            // Montreal has no wine, events or food, and each page must say so; the events message
            // is matched by its opening words only.
            await SetStore("Montreal");
            await Menu("Wine & Spirits", "Montreal does not serve any wine or spirits at this time.");
            await Menu("Events", "No events are planned for");
            await Menu("Food", "Montreal does not offer any food menus at this time.");
        }

        [Fact]
        public async Task EventsPulledWithTheServerGoneShowTheNetworkError()
        {
            await AtStore("Events", "Vinyl Night", "Old Town");
            await Server.StopAsync();
            // The server stops after the events have loaded, so the pull makes the request that
            // fails; Single throws unless exactly one ListView is on the current screen.
            Screen.All(Screen.Current).OfType<ListView>().Single().BeginRefresh();
            await Shows("network error");
        }

        // Waits for the one event the app adds to the calendar.
        static async Task<CalendarEvent> Added(ICalendars calendars, Calendar calendar)
        {
            // Polls up to 100 times, 100 ms apart (about ten seconds); the first non-empty result
            // must hold exactly one event or Single throws, and a timeout failure includes the
            // screen dump.
            for (int i = 0; i < 100; i++)
            {
                var found = await calendars.GetEventsAsync(calendar, DateTime.MinValue, DateTime.MaxValue);
                if (found.Any()) return found.Single();
                await Task.Delay(100);
            }
            throw new Xunit.Sdk.XunitException($"nothing was added to {calendar.Name}\n{Screen.Dump()}");
        }
    }
}
