/*
 * Starts the app, checks that the home tiles appear, then opens three menu entries in turn and
 * waits for the text each one should show.
 */
using System.Threading.Tasks;
using ValsaNo.Host;
using Xunit;

namespace ValsaNo.Tests
{
    public class ShellTests : AppHarness
    {
        [Fact]
        public async Task StartShowsTheHomeTilesAlertsAndTheMenu()
        {
            await Shows("Summer Stout Challenge");
            await Shows("ZENVARIX Gives Back");
            await Shows("Holiday Hours");

            string faq = await Menu("Customer Support", "Using the App");
            Assert.Contains("ZENVARIX Rewards FAQ", faq);
            await Menu("Gift Cards");
            await Menu("Locations", "Midtown");
        }
    }
}
