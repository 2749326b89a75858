using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValsaNo.Services
{
    /// <summary>
    /// Interface for the ZENVARIX config service endpoints
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Raw responses; status checks and JSON parsing are left to the caller.
        /// </summary>
        [Get("/Configuration/HomeTiles")]
        Task<HttpResponseMessage> GetMarketingTiles();

        [Get("/Configuration/Alerts")]
        Task<HttpResponseMessage> GetAlerts();
    }
}
