namespace ValsaNo.Models
{
    /// <summary>
    /// Settings saved by the 3.x app ("CurrentUserSettings"), read once on the first launch
    /// </summary>
    public class ImportedSettings
    {
        public ImportedLocation CurrentLocation { get; set; }
        public ImportedLoyaltyAccount LoyaltyAccount { get; set; }

        public class ImportedLocation
        {
            public string storeId { get; set; }
            public string storeName { get; set; }
            public bool? displayPrices { get; set; }
        }

        public class ImportedLoyaltyAccount
        {
            public LoyaltyAuthRefreshRequest AuthToken { get; set; }
        }
    }
}
