using System;

namespace ValsaNo.Models
{
    /// <summary>
    /// A beer the member bought lately, with the package of the last purchase
    /// </summary>
    public class LoyaltyHistoryBeer
    {
        public int packageId { get; set; }
        public int beerId { get; set; }
        public string beerName { get; set; }
        public DateTime datePurchased { get; set; }
    }
}
