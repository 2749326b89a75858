/*
 * Fetches five lists of beer reference data (styles, colours, packages, origins and glasses)
 * through the IBeerMetadataService client. Each list goes through the inherited ApiRequestAsync
 * under a fixed key with a cacheMinutes value of 90 days. The single getters use the client's
 * default priority. The two aggregate methods fill a BeerMetadataCollection one list at a time,
 * either by calling those getters or by sending the same requests at Fusillade's Speculative
 * priority. Both forms pass the same keys as the single getters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Models.BeerMetadata;
using Xamarin.Forms;

namespace ValsaNo.Services
{
    public class BeerMetadataService : BaseService<IBeerMetadataService>
    {
        public BeerMetadataService() : base(false)
        { }

        public async Task<IEnumerable<BeerStyle>> GetStyles(bool forceRefresh = false)
        {
            // 60 * 24 * 90 minutes is 129600, which is 90 days. forceRefresh is passed through
            // unchanged, and the other four getters follow the same pattern, each with its own
            // key.
            return await ApiRequestAsync<IEnumerable<BeerStyle>>(serviceClient.GetService().GetStyles(), "BeerStyles", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
        }

        public async Task<IEnumerable<BeerColor>> GetColors(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<BeerColor>>(serviceClient.GetService().GetColors(), "BeerColors", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
        }

        public async Task<IEnumerable<BeerPackage>> GetPackages(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<BeerPackage>>(serviceClient.GetService().GetPackages(), "BeerPackages", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
        }
        
        public async Task<IEnumerable<BeerOrigin>> GetOrigins(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<BeerOrigin>>(serviceClient.GetService().GetOrigins(), "BeerOrigins", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
        }

        public async Task<IEnumerable<BeerGlass>> GetGlasses(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<BeerGlass>>(serviceClient.GetService().GetGlasses(), "BeerGlasses", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
        }

        public async Task<BeerMetadataCollection> GetAllMedatataSpeculative(bool forceRefresh = false)
        {
            var collection = new BeerMetadataCollection();

            // Each list is awaited before the next request starts, so the five requests run one
            // after another rather than concurrently. An exception from any of them ends the
            // method without returning a collection. Speculative priority marks these requests to
            // Fusillade as prefetch work, behind requests the user is waiting on.
            collection.styles = await ApiRequestAsync<IEnumerable<BeerStyle>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetStyles(), "BeerStyles", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
            collection.colors = await ApiRequestAsync<IEnumerable<BeerColor>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetColors(), "BeerColors", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
            collection.packages = await ApiRequestAsync<IEnumerable<BeerPackage>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetPackages(), "BeerPackages", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
            collection.origins = await ApiRequestAsync<IEnumerable<BeerOrigin>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetOrigins(), "BeerOrigins", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);
            collection.glasses = await ApiRequestAsync<IEnumerable<BeerGlass>>(serviceClient.GetService(Fusillade.Priority.Speculative).GetGlasses(), "BeerGlasses", cacheMinutes: 60 * 24 * 90, forceRefresh: forceRefresh);

            return collection;
        }

        public async Task<BeerMetadataCollection> GetAllMedatata(bool forceRefresh = false)
        {
            // This runs the same sequence as the speculative version, but through the public
            // getters, so every request uses the default priority. The one forceRefresh flag
            // applies to all five lists.
            var collection = new BeerMetadataCollection();

            collection.styles = await GetStyles(forceRefresh);
            collection.colors = await GetColors(forceRefresh);
            collection.packages = await GetPackages(forceRefresh);
            collection.origins = await GetOrigins(forceRefresh);
            collection.glasses = await GetGlasses(forceRefresh);

            return collection;
        }
    }
}
