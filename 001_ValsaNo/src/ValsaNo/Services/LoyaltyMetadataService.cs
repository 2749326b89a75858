/*
 * Fetches the loyalty badge list under the key Badges. No cacheMinutes is passed, so
 * ApiRequestAsync's default applies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.Services
{
    public class LoyaltyMetadataService : BaseService<ILoyaltyMetadataService>
    {
        public LoyaltyMetadataService() : base(false)
        { }

        public async Task<IEnumerable<LoyaltyBadge>> GetBadgesAsync(bool forceRefresh = false)
        {
            return await ApiRequestAsync<IEnumerable<LoyaltyBadge>>(serviceClient.GetService().GetBadges(), "Badges", forceRefresh: forceRefresh );
        }
    }
}
