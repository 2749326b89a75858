/*
 * Exercises the service layer directly against the harness's test server. The store list is
 * fetched once and must come back unchanged from a new StoreService after the server stops. The
 * loyalty sign-in is checked with a wrong and then a right password before the profile is read.
 */
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Services;
using Xunit;

namespace ValsaNo.Tests
{
    public class DataLayerTests : AppHarness
    {
        [Fact]
        public async Task StoreListComesFromTheServerThenFromTheCache()
        {
            var service = new StoreService();
            var stores = (await service.GetStoresAsync()).ToList();
            Assert.Contains(stores, s => s.storeName == "Riverside");
            Assert.DoesNotContain(stores, s => s.storeName == "Montreal");

            // With the server stopped, a fresh StoreService can only return the same ids in the
            // same order if the first fetch was kept in a cache.
            await Server.StopAsync();
            var again = (await new StoreService().GetStoresAsync()).Select(s => s.storeId);
            Assert.Equal(stores.Select(s => s.storeId), again);
        }

        [Fact]
        public async Task SeededMemberSignsInAndWrongPasswordIsRefused()
        {
            Assert.Equal(LoyaltyAuthResult.InvalidCredentials, await UserAuthority.Current.LoginAsync("jane@zenvarix.example", "wrong"));
            Assert.False(UserAuthority.Current.IsLoggedIn);

            Assert.Equal(LoyaltyAuthResult.Success, await UserAuthority.Current.LoginAsync("jane@zenvarix.example", "Hoppy2024!"));
            Assert.Equal("60000123450001", UserAuthority.Current.Token.cardNumber);
            var profile = await new LoyaltyService().GetProfileAsync(false);
            Assert.Equal("Jane Porter", profile.fullName);
        }
    }
}
