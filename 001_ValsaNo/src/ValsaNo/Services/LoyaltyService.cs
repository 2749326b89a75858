/*
 * Reads and updates the signed-in member's loyalty data (profile, rewards, transactions,
 * challenges, beers, leaderboards, tasting notes and ratings) through ILoyaltyService. Keyed reads
 * pass UserAuthority.Current.Token?.cardNumber as the key id, so entries are kept separate per
 * card, and the id is null when there is no token. Beer lists are filled in from
 * BeerMetadataService before they are returned. A timestamp shared by PutBeerRating,
 * RequestRatingForceUpdate and GetBeerRatings makes the next ratings read skip any entry older
 * than the last change. The preload methods send requests at Speculative priority and are not
 * awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.Services
{

    public class LoyaltyService : BaseService<ILoyaltyService>
    {
        /// <summary>
        /// Local time of the last rating change or explicit force request. The starting value of
        /// DateTime.MinValue means no cached ratings entry is older than it, so no refetch is
        /// triggered until one of those calls sets it.
        /// </summary>
        DateTime requestedForceUpdateTime = DateTime.MinValue;

        public LoyaltyService() : base(true)
        { }

        public async Task<LoyaltyProfile> GetProfileAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<LoyaltyProfile>(serviceClient.GetService().GetProfile(), "Profile", UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
        }

        public async Task SetProfileAsync(Profile profile)
        {
            await ApiRequestAsync(serviceClient.GetService().SetProfile(profile));
        }

        public async Task<LoyaltyRewards> GetRewardsAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<LoyaltyRewards>(serviceClient.GetService().GetRewards(), "Rewards", UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
        }

        public async Task<LoyaltyRewards> GetRewardsAsync(DateTime conditionalRefreshTime)
        {
            // The normal keyed read runs first, and its CacheTime is then checked. If the entry
            // predates conditionalRefreshTime, a second request with forceRefresh true replaces
            // it. For example, an entry cached at 10:00 with a reference of 10:05 gives two
            // requests, while a reference of 09:55 gives one.
            var requestResult = 
                await ApiDetailRequestAsync<LoyaltyRewards>(serviceClient.GetService().GetRewards(), "Rewards", UserAuthority.Current.Token?.cardNumber);
            
            // check if the cache time is less than the reference time, in that case refresh the response by disabling cache
            if(requestResult.CacheDetails.CacheTime < conditionalRefreshTime)
            {
                requestResult =
                    await ApiDetailRequestAsync<LoyaltyRewards>(serviceClient.GetService().GetRewards(), "Rewards", UserAuthority.Current.Token?.cardNumber, forceRefresh: true);
            }

            return requestResult.Response;
        }

        public async Task<IEnumerable<LoyaltyTransaction>> GetTransactionsAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<LoyaltyTransaction>>(serviceClient.GetService().GetTransactions(), "Transactions", UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
        }

        public async Task<IEnumerable<Challenge>> GetChallengesAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<Challenge>>(serviceClient.GetService().GetChallenges(), "Challenges", UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
        }

        public async Task<IEnumerable<Beer>> GetBeersAsync(bool forceRefresh = false)
        {
            IEnumerable<Beer> beers = null;

            // A failure here is reported to App Center together with the card number and is not
            // rethrown. beers then stays null, ApplyBeerDetails skips its loop, and the caller
            // gets null instead of an exception.
            try
            {
                beers = await ApiRequestAsync<IEnumerable<Beer>>(serviceClient.GetService().GetBeers(), "Beers", UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string>()
                {
                    { "ErrorLocation", "ValsaNo.Services.LoyaltyService.GetBeersAsync()"},
                    { "Loyalty.CardNumber", UserAuthority.Current.Token?.cardNumber }
                });
            }

            return await ApplyBeerDetails(beers);
        }

        /// <summary>
        /// Loads all five metadata lists at default priority and hands the same collection to each
        /// beer's populateMetadata. The beers are changed in place and the same sequence is
        /// returned, so null in gives null out. If DependencyService has no registered
        /// BeerMetadataService, a new instance is created.
        /// </summary>
        protected async Task<IEnumerable<Beer>> ApplyBeerDetails(IEnumerable<Beer> beers)
        {
            // get the beer metadata service
            var beerMetadataService = Xamarin.Forms.DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService();

            // get the metadata the beers need
            var metadata = await beerMetadataService.GetAllMedatata();

            var parallelOpts = new System.Threading.Tasks.ParallelOptions()
            {
                MaxDegreeOfParallelism = 5
            };

            // Parallel.ForEach blocks until every beer is done, with at most five at a time, so
            // the return below sees all of them populated. The metadata collection is read by the
            // concurrent calls at the same time.
            System.Threading.Tasks.Parallel.ForEach(beers ?? Enumerable.Empty<Beer>(), parallelOpts, beer =>
            {
                // apply the metadata definitions to each beer
                beer.populateMetadata(metadata);
            });

            return beers;
        }

        public async Task<LoyaltyLeaderboards> GetLeaderboardsAsync(bool forceRefresh = false)
        {
            // The store id is part of the key name itself, so store 12 gives Leaderboards12, and
            // the card number is the key id. Each combination of store and card therefore has its
            // own entry.
            return await ApiRequestAsync<LoyaltyLeaderboards>(serviceClient.GetService().GetLeaderboards(App.currentStoreId),
                $"Leaderboards{App.currentStoreId}", cacheKeyId: UserAuthority.Current.Token?.cardNumber, forceRefresh: forceRefresh );
        }

        public async Task<TastingNotes> GetTastingNote(int beerId)
        {
            return await ApiRequestAsync<TastingNotes>(serviceClient.GetService().GetTastingNote(beerId));
        }

        public async Task PutTastingNote(int beerId, string tastingNote)
        {
            await ApiRequestAsync(serviceClient.GetService().PutTastingNote(beerId, new TastingNotes(beerId, tastingNote)));
        }

        public void RequestRatingForceUpdate()
        {
            // Recording now makes the next GetBeerRatings call refetch if its cached entry is
            // older than this moment.
            requestedForceUpdateTime = DateTime.Now;
        }

        public async Task<IDictionary<int, int>> GetBeerRatings(bool forceRefresh = false)
        {
            ServiceResponse<IDictionary<int, int>> requestResult = null;

            // When forceRefresh is set, the cached read is skipped and only the forced request
            // below runs.
            if (!forceRefresh)
            {
                requestResult = await ApiDetailRequestAsync<IDictionary<int, int>>(serviceClient.GetService().GetBeerRatings(), "BeerRatings", UserAuthority.Current.Token?.cardNumber);
            }

            // The forced request runs when forceRefresh is set, when there is no result, or when
            // the entry's CacheTime is earlier than the last change time converted to UTC. A null
            // CacheDetails makes the lifted comparison false, so no refetch happens on that
            // ground. For example, a rating put at 14:00 with an entry cached before then leads to
            // a second request.
            if (forceRefresh || requestResult == null || (requestResult?.CacheDetails?.CacheTime < requestedForceUpdateTime.ToUniversalTime()))
            {
                requestResult = await ApiDetailRequestAsync<IDictionary<int, int>>(serviceClient.GetService().GetBeerRatings(), "BeerRatings", UserAuthority.Current.Token?.cardNumber, forceRefresh: true);
            }

            return requestResult?.Response;
        }

        public async Task PutBeerRating(int beerId, int ratingState)
        {
            await ApiRequestAsync(serviceClient.GetService().PutBeerRating(beerId, new KeyValuePair<int, int>(beerId, ratingState)));

            // This is set only after the put completes, so if the put throws, the timestamp stays
            // unchanged and the cached ratings remain in use.
            requestedForceUpdateTime = DateTime.Now;
        }

        public async Task<object> GetBadgeItemsAsync(Guid badgeId)
        {
            return await ApiRequestAsync<object>(serviceClient.GetService().GetBadgeItems(badgeId));
        }
        public async Task<CheckIn> GetCheckInCode(int storeId)
        {
            return await ApiRequestAsync<CheckIn>(serviceClient.GetService().GetCheckInCode(storeId));
        }
        public async Task<OrderLink> GetOLOrOrderingUrlAsync(int storeId)
        {
            return await ApiRequestAsync<OrderLink>(serviceClient.GetService().GetOLOOrderingUrl(storeId));
        }

        public async Task SendReferral(LoyaltyReferral referral)
        {
            await ApiRequestAsync(serviceClient.GetService().SendReferral(referral));
        }


        #region Pre-Load Functions


        // Give the priority of the API call a lower priority, it mainly is not a critical path for the user and should
        // be backgoudned....

        // Pre-load API calls - 
        public async void PreloadTransactionsAsync()
        {
            // These preload methods are async void, so callers cannot await them, and the empty
            // catch drops any failure. forceRefresh true always sends a request and the result is
            // discarded; the only lasting effect is what ApiRequestAsync does with the key and id
            // it is given.
            try
            {
                await ApiRequestAsync<IEnumerable<LoyaltyTransaction>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetTransactions(), "Transactions", UserAuthority.Current.Token?.cardNumber, forceRefresh: true);
            }
            catch { }
        }

        public async void PreloadBeerTastingNoteAsync(int beerId)
        {
            try
            {
                // The key id joins the card number and the beer id with no separator, so card 555
                // and beer 7 give 5557. The cacheMinutes value is 30.
                await ApiRequestAsync<TastingNotes>(serviceClient.GetService(Fusillade.Priority.Speculative).GetTastingNote(beerId), "TastingNotes", $"{UserAuthority.Current.Token?.cardNumber }{beerId}", cacheMinutes: 30, forceRefresh: true);
            }
            catch { }
        }


        public async void PreloadChallengesAsync()
        {
            try
            {
                await ApiRequestAsync<IEnumerable<Challenge>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetChallenges(), "Challenges",  UserAuthority.Current.Token?.cardNumber,  forceRefresh: true);
            }
            catch { }
        }
        #endregion

    }
}
