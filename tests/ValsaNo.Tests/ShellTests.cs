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
            string home = await Shows("Summer Stout Challenge");
            Assert.Contains("ZENVARIX Gives Back", home);
            Assert.Contains("Holiday Hours", home);

            string faq = await Menu("Customer Support", "Using the App");
            Assert.Contains("ZENVARIX Rewards FAQ", faq);
            await Menu("Gift Cards");
            await Menu("Locations", "ZENVARIX Midtown");
        }
    }
}
