/*
 * Request bodies for logging in and for refreshing a loyalty session, plus the token the server
 * returns for that session.
 */
using System;

namespace ValsaNo.Models
{
    public class LoyaltyAuthLoginRequest
    {
        public string username { get; set; }
        public string password { get; set; }
    }

    public class LoyaltyAuthRefreshRequest
    {
        public string username { get; set; }
        public string refreshToken { get; set; }
    }

    /// <summary>
    /// Loyalty session token. accessTokenExpiration is worked out on the device from accessTokenExpiresIn (seconds)
    /// </summary>
    public class LoyaltyToken
    {
        public string cardNumber { get; set; }
        public string cardFormatted { get; set; }
        public string username { get; set; }
        public string memberName { get; set; }
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        /// <summary>
        /// A span in seconds, unlike the absolute accessTokenExpiration. It only has meaning
        /// together with the moment the token arrived.
        /// </summary>
        public int accessTokenExpiresIn { get; set; }
        public DateTime accessTokenExpiration { get; set; }
    }
}
