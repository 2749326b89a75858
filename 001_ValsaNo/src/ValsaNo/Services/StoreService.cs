/*
 * Reads store data (store lists, single stores, coming-soon stores, food, events, alcohol and
 * beers) through IStoreService, mostly as keyed calls to ApiRequestAsync. Two paths also keep the
 * app's current store up to date: GetStoresAsync and RefreshCurrentStore call App.SetCurrentStore
 * only when a response succeeded and did not come from the cache. Store beer lists are filled in
 * with BeerMetadataService data the same way the loyalty beer list is.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValsaNo.Models;
using static System.Linq.Enumerable;

namespace ValsaNo.Services
{
    public class StoreService : BaseService<IStoreService>
    {
        public StoreService() : base(false)
        { }


        public async Task<IEnumerable<Store>> GetStoresAsync(bool forceRefresh = false)
        {
            // ApiDetailRequestAsync returns a ServiceResponse, and its DidSucceed, CacheDetails
            // and ExceptionDetails are each inspected below.
            var requestResult =
                await ApiDetailRequestAsync<IEnumerable<Store>>(serviceClient.GetService().GetStores(false), "Stores", forceRefresh: forceRefresh);

            if( requestResult.DidSucceed )
            {
                var storesResult = requestResult.Response;

                // A list read from the cache is returned without changing the current store. A
                // fresh list replaces it only if it still contains the store whose id is
                // App.currentStoreId.
                if(!requestResult.CacheDetails.FromCache)
                {
                    var currentStore = storesResult.FirstOrDefault(s => s.id == App.currentStoreId);

                    // Only update the cached stored if we successfully got a new value...
                    if (currentStore != null) App.SetCurrentStore(currentStore);
                }

                return storesResult;
            }

            // A failure becomes a faulted task. Awaiting it throws ExceptionDetails, or a generic
            // ApiServiceException when ExceptionDetails is null.
            return await Task.FromException<IEnumerable<Store>>(requestResult.ExceptionDetails ?? new ApiServiceException($"An unexpected communication error occured, please try again later."));
        }

        public async Task<IEnumerable<Store>> GetInternationalStoresAsync(bool forceRefresh = false)
        {
            // This passes true to GetStores, where the domestic list passes false, and uses its
            // own key, StoresIntl, so the two lists never share an entry.
            return await ApiRequestAsync<IEnumerable<Store>>(serviceClient.GetService().GetStores(true), "StoresIntl", forceRefresh: forceRefresh);
        }

        public async Task<Store> GetStoreAsync(int storeId, bool forceRefresh = false)
        {
            // storeId is the key id. 60 * 72 is 4320 minutes, which is three days.
            return await ApiRequestAsync<Store>(serviceClient.GetService().GetStore(storeId), "Store", storeId, 60 * 72, forceRefresh: forceRefresh);
        }

        /// <summary>
        /// Queues up an API call to refresh the current cached store in the background.
        /// </summary>
        /// <returns>Async void... its a background call, it does not return a task response</returns>
        public async void RefreshCurrentStore(bool forceRefresh = false)
        {
            // A currentStoreId of -1 skips the request entirely.
            if (App.currentStoreId != -1)
            {
                try
                {
                    // This uses the same key, id and 4320-minute setting as GetStoreAsync, but at
                    // Background priority. Because the method is async void, callers cannot await
                    // it, and the empty catch drops any failure.
                    var storeResponse = await ApiDetailRequestAsync<Store>(serviceClient.GetService(Fusillade.Priority.Background).GetStore(App.currentStoreId), 
                        "Store", App.currentStoreId, 60 * 72, forceRefresh: forceRefresh);

                    if (storeResponse.DidSucceed)
                    {
                        var currentStore = storeResponse.Response;

                        // A response from the cache is ignored, so App.SetCurrentStore runs only
                        // for freshly fetched, non-null data.
                        if (currentStore != null && !storeResponse.CacheDetails.FromCache)
                        {
                            App.SetCurrentStore(currentStore);
                        }
                    }

                }
                catch { }
            }
        }

        public async Task<IEnumerable<Store>> GetComingSoonStoresAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<Store>>(serviceClient.GetService().GetComingSoonStores(), "ComingSoonStores", forceRefresh: forceRefresh);
        }            

        public async Task<Dictionary<string, IEnumerable<FoodItem>>> GetFoodAsync(bool forceRefresh = false)
        {
            // App.currentStoreId serves as both the request argument and the key id, unlike the
            // events and alcohol getters, which take storeId as a parameter.
            return await ApiRequestAsync<Dictionary<string, IEnumerable<FoodItem>>>(serviceClient.GetService().GetFood(App.currentStoreId), "StoreFood", App.currentStoreId, forceRefresh: forceRefresh );
        }

        public async Task<IEnumerable<Event>> GetEventsAsync(int storeId, bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<Event>>(serviceClient.GetService().GetEvents(storeId), "StoreEvents", storeId, forceRefresh: forceRefresh );
        }

        public async Task<IEnumerable<AlcoholItem>> GetAlcoholAsync(int storeId, bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<AlcoholItem>>(serviceClient.GetService().GetAlcohol(storeId), "StoreAlcohol", storeId, forceRefresh: forceRefresh );
        }

        public async Task<IEnumerable<Beer>> GetBeersAsync(int storeId, bool forceRefresh = false)
        {
            // Each store gets its own StoreBeers entry through storeId. The metadata step below
            // mirrors LoyaltyService.ApplyBeerDetails: it populates each beer in place, with at
            // most five running at once, and blocks until all are done before the list is
            // returned.
            var beers = await ApiRequestAsync<IEnumerable<Beer>>(serviceClient.GetService().GetBeers(storeId), "StoreBeers", storeId, forceRefresh: forceRefresh );

            // get the beer metadata service
            var beerMetadataService = Xamarin.Forms.DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService();

            // get the metadata the beers need
            var metadata = await beerMetadataService.GetAllMedatata();

            var parallelOpts = new System.Threading.Tasks.ParallelOptions()
            {
                MaxDegreeOfParallelism = 5
            };

            System.Threading.Tasks.Parallel.ForEach(beers, parallelOpts, beer =>
            {
                // apply the metadata definitions to each beer
                beer.populateMetadata(metadata);
            });

            return beers;
        }
    }
}
