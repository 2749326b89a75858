/*
 * Holds a beer as the API sends it, with ids for style, origin and packages. populateMetadata
 * fills in the matching names, colors and images from a shared metadata collection. The tried and
 * complete flags and each package's IsAvailable are left out of JSON and set on the device.
 * StorePackages and LoyaltyPackages split the same package list on whether a purchase date is
 * present. ResetState clears the availability flags that filtering sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace ValsaNo.Models
{
    /// <summary>
    /// A beer of a store's list (or of a member's history). The API sends ids; populateMetadata fills in the names.
    /// </summary>
    public class Beer : ICollectionModel
    {
        public int beerId { get; set; }
        public string beerName { get; set; }
        public string brewery { get; set; }
        public string description { get; set; }
        public double abv { get; set; }
        public int styleId { get; set; }
        public int? srm { get; set; }
        public int originId { get; set; }
        public bool isNewArrival { get; set; }
        public bool isLastCall { get; set; }
        public bool giveBackBeer { get; set; }
        public DateTime? lastLoyaltyPurchase { get; set; }
        public int ratingState { get; set; }
        public List<Package> packages { get; set; } = new List<Package>();

        // set from the beer metadata
        public string style { get; set; }
        public string colorName { get; set; }
        public string colorCode { get; set; }
        public string originName { get; set; }
        public string originImage { get; set; }

        // set from the member's history
        [JsonIgnore]
        public bool tried { get; set; }
        [JsonIgnore]
        public bool complete { get; set; }

        public int id => beerId;

        /// <summary>
        /// Packages on the store's list (no purchase date)
        /// </summary>
        public List<Package> StorePackages => packages?.Where(p => p.datePurchased == null).ToList() ?? new List<Package>();

        /// <summary>
        /// Packages the member has bought
        /// </summary>
        public List<Package> LoyaltyPackages => packages?.Where(p => p.datePurchased != null).ToList() ?? new List<Package>();

        public void populateMetadata(BeerMetadataCollection metadata)
        {
            if (metadata == null) return;

            var beerStyle = metadata.styles?.FirstOrDefault(s => s.styleId == styleId);
            // A style id with no match leaves style as it was, not null.
            if (beerStyle != null) style = beerStyle.styleName;

            // The beer's own srm wins; otherwise the style's srm is used. A beer with no srm and
            // no matching style gets no color.
            int? colorSrm = srm ?? beerStyle?.srm;
            // Picks the darkest color whose srm does not exceed the beer's. With colors at srm 4,
            // 10 and 20 and a beer at 12, the color at 10 is chosen. A beer below every listed srm
            // keeps its old color fields.
            var color = colorSrm == null ? null : metadata.colors?.Where(c => c.srm <= colorSrm).OrderByDescending(c => c.srm).FirstOrDefault();
            if (color != null)
            {
                colorName = color.colorName;
                colorCode = color.colorCode;
            }

            var origin = metadata.origins?.FirstOrDefault(o => o.originId == originId);
            if (origin != null)
            {
                originName = origin.originName;
                originImage = origin.originImage;
            }

            // Names and draft flags are copied into the beer's own Package objects. A package id
            // missing from the metadata keeps its current values.
            foreach (var package in packages ?? Enumerable.Empty<Package>())
            {
                var beerPackage = metadata.packages?.FirstOrDefault(p => p.packageId == package.packageId);
                if (beerPackage == null) continue;
                package.packageName = beerPackage.packageName;
                package.isDraft = beerPackage.isDraft;
            }
        }

        /// <summary>
        /// Makes every package available again before the filters run
        /// </summary>
        public void ResetState()
        {
            // Sets the flags in place on the Package objects, so rows built afterwards, such as
            // ListBeer, see every store package again.
            packages?.ForEach(p => p.IsAvailable = true);
        }
    }

    public class Package
    {
        public int packageId { get; set; }
        public string packageName { get; set; }
        public bool isDraft { get; set; }
        public double? price { get; set; }
        public DateTime? datePurchased { get; set; }

        [JsonIgnore]
        public bool IsAvailable { get; set; } = true;

        /// <summary>
        /// Formats with US dollar rules whatever the device culture, so 6.5 gives "$6.50". A
        /// missing price gives an empty string.
        /// </summary>
        public string displayPrice => price?.ToString("C", CultureInfo.GetCultureInfo("en-US")) ?? "";
    }
}
