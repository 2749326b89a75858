/*
 * Declares a generic wrapper that hands out a Refit client of type T at a Fusillade request
 * priority, and the Refit interface for loyalty member endpoints. Each ILoyaltyService method maps
 * to one HTTP verb and path under /Loyalty and returns the raw HttpResponseMessage, leaving status
 * checks and JSON parsing to the caller.
 */
using Fusillade;
using Refit;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.Services
{
    /// <summary>
    /// Interface for the ZENVARIX API service
    /// </summary>
    public interface IApiService<T> : IDisposable
    {
        /// <summary>
        /// Priority defaults to UserInitiated; Fusillade uses it to rank queued requests, so
        /// background callers can pass a lower level.
        /// </summary>
        T GetService(Priority priority = Priority.UserInitiated);

        void UpdateAuthenticationDetails();

        void UpdateServerEndpoint(string serverUrl = null);
    }

    // ************************************************************************************
    // ************************************************************************************
    /// <summary>
    /// Beer information - anonymous returns all beers and styles - loyalty member calls return flight leaderboards and beer rating
    /// </summary>
    public interface ILoyaltyService
    {
        /// <summary>
        /// GET and PUT share this path; the PUT sends the Profile as the request body.
        /// </summary>
        [Get("/Loyalty/Profile")]
        Task<HttpResponseMessage> GetProfile();

        [Put("/Loyalty/Profile")]
        Task<HttpResponseMessage> SetProfile([Body] Profile profile);

        // *************************************************** User Specific Services
        [Get("/Loyalty/Rewards")]
        Task<HttpResponseMessage> GetRewards();

        [Get("/Loyalty/Transactions")]
        Task<HttpResponseMessage> GetTransactions();

        [Get("/Loyalty/Challenges")]
        Task<HttpResponseMessage> GetChallenges();

        [Get("/Loyalty/Beers")]
        Task<HttpResponseMessage> GetBeers();

        /// <summary>
        /// Refit fills {storeId} in the path from the parameter of the same name.
        /// </summary>
        [Get("/Loyalty/Leaderboards/{storeId}")]
        Task<HttpResponseMessage> GetLeaderboards(int storeId);

        [Get("/Loyalty/Beers/{beerId}/TastingNotes")]
        Task<HttpResponseMessage> GetTastingNote(int beerId);

        [Put("/Loyalty/Beers/{beerId}/TastingNotes")]
        Task<HttpResponseMessage> PutTastingNote(int beerId, [Body] TastingNotes notes);

        [Get("/Loyalty/Beers/Ratings")]
        Task<HttpResponseMessage> GetBeerRatings();

        [Put("/Loyalty/Beers/{beerId}/Rating")]
        Task<HttpResponseMessage> PutBeerRating(
            int beerId,
            [Body] KeyValuePair<int, int> rating /* <StoreID, Rating (0-5)> */
        );

        /// <summary>
        /// The badge id is a Guid, unlike the integer store and beer ids.
        /// </summary>
        [Get("/Loyalty/Badges/{badgeId}/Items")]
        Task<HttpResponseMessage> GetBadgeItems(Guid badgeId);

        [Get("/Loyalty/CheckIn/{storeId}")]
        Task<HttpResponseMessage> GetCheckInCode(int storeId);

        /// <summary>
        /// The only POST in this interface; the referral goes in the request body.
        /// </summary>
        [Post("/Loyalty/Referral")]
        Task<HttpResponseMessage> SendReferral([Body] LoyaltyReferral referral);


        // ******************************* ORDER ONLINE PROXY *************************************
        [Get("/Loyalty/OrderLink/{storeId}/olo")]
        Task<HttpResponseMessage> GetOLOOrderingUrl(int storeId);
    }
    // ************************************************************************************
    // ************************************************************************************
}
