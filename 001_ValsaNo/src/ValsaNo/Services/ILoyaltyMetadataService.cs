using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValsaNo.Services
{
    /// <summary>
    /// Interface for the ZENVARIX API Loyalty Metadata service
    /// </summary>
    public interface ILoyaltyMetadataService
    {
        /// <summary>
        /// Returns the raw response; the caller checks the status and parses the badges.
        /// </summary>
        [Get("/Metadata/Badges")]
        Task<HttpResponseMessage> GetBadges();
    }
}
