using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValsaNo.Services
{
    /// <summary>
    /// Interface for the Locations service
    /// </summary>
    public interface IStoreService
    {
        /// <summary>
        /// Get all available stores organized by State/country
        /// </summary>
        /// <returns>Storelist</returns>
        [Get("/Stores")]
        Task<HttpResponseMessage> GetStores([Query] bool internationalStores);

        /// <summary>
        /// The storeId is substituted into the route. As with every call here, the raw response is
        /// left to the caller to parse.
        /// </summary>
        [Get("/Stores/{storeId}/Details")]
        Task<HttpResponseMessage> GetStore(int storeId);

        /// <summary>
        /// Get a list of stores that are coming soon - organized by State/country
        /// </summary>
        /// <returns>Storelist</returns>
        [Get("/Stores/ComingSoon")]
        Task<HttpResponseMessage> GetComingSoonStores();

        /// <summary>
        /// Beers, food, events and alcohol are separate calls per store, so a full store view needs
        /// several requests.
        /// </summary>
        [Get("/Stores/{storeId}/Beers")]
        Task<HttpResponseMessage> GetBeers(int storeId);

        [Get("/Stores/{storeId}/Food")]
        Task<HttpResponseMessage> GetFood(int storeId);

        [Get("/Stores/{storeId}/Events")]
        Task<HttpResponseMessage> GetEvents(int storeId);

        [Get("/Stores/{storeId}/Alcohol")]
        Task<HttpResponseMessage> GetAlcohol(int storeId);
    }
}
