using Refit;
using System.Net.Http;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.Services
{
    /// <summary>
    /// Login and refresh post to the same endpoint, and only the request body type differs. Every
    /// call returns the raw response, including error statuses.
    /// </summary>
    public interface ILoyaltyAuthService
    {
        /// <summary>
        /// Get a new auth token
        /// </summary>
        /// <param name="loginRequest">username/password combo</param>
        /// <returns>Encrypted token</returns>
        [Post("/LoyaltyAuth/Authenticate")]
        Task<HttpResponseMessage> AuthenticateLogin([Body] LoyaltyAuthLoginRequest loginRequest);

        /// <summary>
        /// Get a new auth token
        /// </summary>
        /// <param name="refreshRequest">refresh request</param>
        /// <returns>Encrypted token</returns>
        [Post("/LoyaltyAuth/Authenticate")]
        Task<HttpResponseMessage> AuthenticateRefresh([Body] LoyaltyAuthRefreshRequest refreshRequest);

        /// <summary>
        /// Request a security code be sent to this loyalty user
        /// </summary>
        /// <param name="loginRequest">Username/password either may be null or we'll return a complaint that it's not valid</param>
        /// <returns></returns>
        [Post("/LoyaltyAuth/ForgotPassword")]
        Task<HttpResponseMessage> ForgotPassword([Body] LoyaltyAuthLoginRequest loginRequest);

        /// <summary>
        /// Posts the full registration profile; the response comes back unparsed for the caller to
        /// inspect.
        /// </summary>
        [Post("/LoyaltyAuth/Register")]
        Task<HttpResponseMessage> RegisterUser([Body] RegistrationProfile profile);
    }
}
