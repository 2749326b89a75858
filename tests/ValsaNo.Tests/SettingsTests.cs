/*
 * Covers the settings page and what is reached from it: text size and theme choices, the shake
 * switch, profile and sign-out, patch notes, legal text, the support FAQ, shared popups, the
 * calendar list picker and the hidden developer tools. Assertions read saved values from the
 * "Settings" preferences store, popup state from the popup stack, and server calls from captured
 * console output. HoldLogin performs the gesture on the sign-in page and returns to Home, so the
 * steps after it start from a known screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Rg.Plugins.Popup.Services;
using ValsaNo.Host;
using ValsaNo.Themes;
using ValsaNo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace ValsaNo.Tests
{
    public class SettingsTests : AppHarness
    {
        /// <summary>
        /// Reads a bool from the "Settings" preferences store. Callers pass the fallback opposite
        /// to the value they assert, so a key that was never written fails the check; for example,
        /// Setting("DevMode", true) after disabling proves that false was saved.
        /// </summary>
        static bool Setting(string key, bool fallback) => Preferences.Get(key, fallback, "Settings");

        // A finger on the switch in the row that shows the label.
        static void Toggle(string label)
        {
            // Searches the label's parent for its first Switch and flips it, which raises the same
            // toggled change a tap would; First throws if the row has no Switch.
            Switch toggle = Screen.All(Screen.Find(label).Parent).OfType<Switch>().First();
            toggle.IsToggled = !toggle.IsToggled;
        }

        /// <summary>
        /// Waits through Until for every popup of type T to leave the popup stack, using the type
        /// name as the failure message.
        /// </summary>
        static Task Gone<T>() => Until(() => !PopupNavigation.Instance.PopupStack.OfType<T>().Any(), typeof(T).Name + " still open");

        // The hidden gesture: "dev" as the user name, no password, a finger held on LOGIN.
        async Task HoldLogin(int ms)
        {
            await Menu("Sign In", "LOGIN");
            Screen.Type("1", "dev");
            // Hold must report success. The ms value decides whether the gesture counts: the tests
            // that expect dev mode use 4500 and the one that does not uses 1000.
            Assert.True(Screen.Hold("LOGIN", ms));
            // Gives the gesture's outcome a second to take effect before going back and reopening
            // Home.
            await Task.Delay(1000);
            ValsaNo.Host.Program.Back();
            await Menu("Home", "Summer Stout Challenge");
        }

        [Fact]
        public async Task SettingsSavesTheTextSizeWithARestartPopupAndShowsTheBuild()
        {
            string settings = await Menu("Settings", "Text Size");
            Assert.Contains("Brightside Taproom Mobile (Android) v1.0.0:1", settings);
            Assert.DoesNotContain("SIGN OUT", settings);

            await Tap("Medium", "The App must be restarted");
            // Medium is stored as UISize 2, and the -1 fallback makes a missing key fail.
            Assert.Equal(2, Preferences.Get("UISize", -1, "Settings"));
            await Tap("GOT IT!", "Text Size");
            // Choosing the size that is already saved must open no restart popup, so the stack
            // stays empty.
            await Tap("Medium", "Text Size");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task TheChosenTextSizeScalesThePagesTextAtTheNextStart()
        {
            // Font size of the Automatic option, read once before any change and used as the
            // baseline for both passes.
            static double Size() => ((Label)Screen.Find("Automatic")).FontSize;
            await Menu("Settings", "Text Size");
            double automatic = Size();
            foreach (string size in new[] { "Large", "Small" })
            {
                await Tap(size, "The App must be restarted");
                await Tap("GOT IT!", "Text Size");
                // Restarts the app so the saved size takes effect before measuring again.
                App = HostStart.Start();
                await Menu("Settings", "Text Size");
                Assert.True(size == "Large" ? Size() > automatic : Size() < automatic, size);
            }
        }

        [Fact]
        public async Task ThemeSwitchSwapsTheThemeAndShowsTheSavedChoice()
        {
            ZENVARIXThemes? sent = null;
            // Subscribes before toggling so that the theme message sent by the switch is captured.
            MessagingCenter.Subscribe<Application, ZENVARIXThemes>(this, "AppThemeChanged", (s, theme) => sent = theme);
            await Menu("Settings", "Light Theme");
            Toggle("Light Theme");

            Assert.Equal(ZENVARIXThemes.Light, sent);
            Assert.True(Setting("LightTheme", false));
            // Exactly one light dictionary must be merged and no dark one left, which shows the
            // themes were swapped rather than stacked.
            Assert.Single(Application.Current.Resources.MergedDictionaries.OfType<ZENVARIXLight>());
            Assert.Empty(Application.Current.Resources.MergedDictionaries.OfType<ZENVARIXDark>());
            await Tap("Close", "Customer Support");
            string settings = await Menu("Settings", "Light Theme");
            // Carriage returns are dropped so the label's line break matches whatever newline
            // style the dump uses.
            Assert.Contains("Light Theme\n(on)", settings.Replace("\r", ""));
        }

        [Fact]
        public async Task ShakeSwitchTurnsTheRandomBeerGestureOff()
        {
            await Menu("Settings", "Shake");
            Toggle("Shake for a Random Beer");
            Assert.False(Setting("ShakeGesture", true));
            // Raises an accelerometer reading of 3 on each axis as a shake; with the switch off,
            // no Location Required alert may appear within 300 ms.
            Accelerometer.Raise(new System.Numerics.Vector3(3, 3, 3));
            await Task.Delay(300);
            Assert.DoesNotContain(Page.Alerts, a => a.Contains("Location Required"));
        }

        [Fact]
        public async Task SignedInSettingsEditTheProfileAndSignOut()
        {
            await SignIn();
            await Menu("Settings", "SIGN OUT");
            await Tap("EDIT PROFILE", "Porter");
            ValsaNo.Host.Program.Back();
            await Tap("SIGN OUT", "You've been logged out");
            await Shows("Sign In / Register");
            Assert.False(UserAuthority.Current.IsLoggedIn);
            await Gone<Views.Shared.Modals.PopupPage>();
        }

        [Fact]
        public async Task PatchNotesListTheNotesOfEachVersionAndClose()
        {
            await Menu("Settings", "PATCH NOTES");
            string notes = await Tap("PATCH NOTES", "v4.2 Update Notes");
            Assert.Contains("Online Ordering!", notes);
            await Tap("Older Versions", "Version History");
            notes = await Tap("4.1", "v4.1 Update Notes");
            Assert.Contains("Track Badge progress more effectively", notes);
            await Tap("CLOSE", "Text Size");
            await Gone<Views.Shared.Modals.PatchNotesPage>();
        }

        [Fact]
        public async Task LegalTextShowsTheLicencesAndCloses()
        {
            await Menu("Settings", "LEGAL");
            string legal = await Tap("LEGAL", "Licenses");
            Assert.Contains("Newtonsoft.Json", legal);
            await Tap("Close", "Text Size");
            await Gone<Views.Shared.Modals.LegalModalPage>();
        }

        [Fact]
        public async Task HiddenGestureOpensDevToolsWhichClearTheStoreAndDisable()
        {
            Environment.SetEnvironmentVariable("VALSANO_GPS", "29.76,-95.37");
            try
            {
                await Menu("Locations", "SET AS CURRENT STORE");
                await Tap("SET AS CURRENT STORE", "THIS IS YOUR CURRENT STORE");
                await HoldLogin(4500);
                Assert.True(Setting("DevMode", false));

                string tools = await Tap("icon_dev", "Lat: 29.76");
                Assert.Contains("Dev Tools", tools);
                Assert.Contains("No member signed in", tools);
                // A store was chosen above, so the ID is not -1 until Clear Location runs; after
                // that, the app's currentStoreId must be -1 as well.
                Assert.DoesNotContain("Store ID: -1", tools);
                await Tap("Clear Location", "Store ID: -1");
                Assert.Equal(-1, App.currentStoreId);

                string home = await Tap("Disable Dev Mode", "Summer Stout Challenge");
                Assert.DoesNotContain("icon_dev", home);
                Assert.False(Setting("DevMode", true));
            }
            finally { Environment.SetEnvironmentVariable("VALSANO_GPS", null); }
        }

        [Fact]
        public async Task ALetGoHoldDoesNotTurnDevModeOn()
        {
            await HoldLogin(1000);
            await Task.Delay(2500);
            Assert.False(Setting("DevMode", false));
            Assert.DoesNotContain("icon_dev", Screen.Dump());
        }

        [Fact]
        public async Task ServerSwitchSendsTheAppsCallsToTheDevServer()
        {
            await HoldLogin(4500);
            await Tap("icon_dev", "No member signed in");
            await Task.Delay(200);
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // Console output goes to a synchronized writer so writes from any thread are
            // serialised. The finally block restores the original writer before the log is
            // checked.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                Toggle("Current Server");
                Assert.True(Setting("UseDevServer", false));
                await Tap("icon_close", "Summer Stout Challenge");
                await Menu("Locations", "SET AS CURRENT STORE");
            }
            finally { Console.SetOut(console); }
            // The store list request must be logged as going to the dev server, and no live call
            // may appear.
            Assert.Contains("[CellarApi] dev  GET /Stores", log.ToString());
            Assert.DoesNotContain("[CellarApi] live", log.ToString());
        }

        [Fact]
        public async Task CustomerSupportListsTheFaqBySectionCollapsed()
        {
            await Menu("Customer Support", "Using the App");
            await Task.Delay(500);
            // After the list settles, the dump must show section titles but no questions until a
            // section is tapped open.
            string faq = Screen.Dump();
            Assert.Contains("ZENVARIX Rewards", faq);
            Assert.DoesNotContain("How do I change my profile?", faq);
            await Tap("Account", "How do I change my profile?");
            await Tap("How do I change my profile?", "go to Settings and tap Edit Profile");
        }

        [Fact]
        public async Task ConfirmationPopupRunsItsDismissAndAcceptActions()
        {
            await Shows("SEE PROGRESS");
            await Tap("SEE PROGRESS", "Would you like to sign in now?");
            await Tap("NOT NOW", "Summer Stout Challenge");
            await Gone<Views.Shared.Modals.PopupPage>();
            await Tap("SEE PROGRESS", "Would you like to sign in now?");
            await Tap("YES PLEASE", "Loyalty Member Login");
        }

        [Fact]
        public async Task LoadingPopupIgnoresTheBackButton()
        {
            await Shows("Summer Stout Challenge");
            await ((ZENVARIXContentPage)Screen.Current).DisplayLoading("Loading Your Rewards");
            // Back is pressed while the loading popup is shown; the popup must remain the only one
            // on the stack.
            ValsaNo.Host.Program.Back();
            Assert.Contains("Loading Your Rewards", await Shows("Loading Your Rewards"));
            Assert.Single(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task GenericListPickerRunsTheTapCommandAndCloses()
        {
            Calendar work = new Calendar { Name = "Work", AccountName = "Office" };
            // A fresh calendars implementation holds a single calendar, Work, for the picker to
            // list. The finally block installs another fresh one so that this calendar and its
            // event stay out of later tests.
            CrossCalendars.Current = new CalendarsImplementation();
            await CrossCalendars.Current.AddOrUpdateCalendarAsync(work);
            try
            {
                await Menu("Locations", "SET AS CURRENT STORE");
                await Tap("SET AS CURRENT STORE", "THIS IS YOUR CURRENT STORE");
                await Menu("Events", "PM");
                await Tap("PM", "Add");
                // Screen.Tap returns whether it found the glyph, and the screen dump is the
                // failure message.
                Assert.True(Screen.Tap("\uf271"), Screen.Dump());
                await Shows("Select a Calendar");
                await Tap("Work", "Event Added to Calendar!");
                Assert.Single(await CrossCalendars.Current.GetEventsAsync(work, DateTime.MinValue, DateTime.MaxValue));
            }
            finally { CrossCalendars.Current = new CalendarsImplementation(); }
        }
    }
}
