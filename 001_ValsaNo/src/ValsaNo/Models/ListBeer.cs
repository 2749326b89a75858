/*
 * Flattens a Beer into the ready-made texts and flags one beer-list row binds to. Everything is
 * computed once in the constructor and is read-only, so a change in package availability needs a
 * new row.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    /// <summary>
    /// A row of the beer list: the beer as the filters left it (only its available store packages count)
    /// </summary>
    public class ListBeer : SelectableListItem
    {
        public int beerId { get; }
        public string beerName { get; }
        public Color color { get; }
        public bool thumbsUp { get; }
        public bool thumbsDown { get; }
        public string detailLine { get; }
        public string sizeList { get; }
        public bool giveBackBeer { get; }
        public bool isNewArrival { get; }
        public bool isLastCall { get; }
        public string priceRange { get; }
        public bool displayPrices { get; }

        public ListBeer(Beer beer, bool showPrices)
        {
            beerId = beer.beerId;
            beerName = beer.beerName;
            // A missing color code gives a transparent swatch instead of parsing an empty string.
            color = string.IsNullOrEmpty(beer.colorCode) ? Color.Transparent : Color.FromHex(beer.colorCode);
            thumbsUp = beer.ratingState > 0;
            thumbsDown = beer.ratingState < 0;
            // ABV is always present, while blank style or origin parts are dropped. For example,
            // abv 5.0 with no style and origin "Belgium" reads "5% ABV | Belgium".
            detailLine = string.Join(" | ", new[] { beer.style, $"{beer.abv:0.#}% ABV", beer.originName }.Where(s => !string.IsNullOrWhiteSpace(s)));
            giveBackBeer = beer.giveBackBeer;
            isNewArrival = beer.isNewArrival;
            isLastCall = beer.isLastCall;

            List<Package> packages = beer.StorePackages.Where(p => p.IsAvailable).ToList();
            sizeList = string.Join(", ", packages.Select(p => p.packageName).Where(n => !string.IsNullOrEmpty(n)).Distinct());
            var prices = packages.Where(p => p.price != null).Select(p => p.price.Value).ToList();
            var us = CultureInfo.GetCultureInfo("en-US");
            // Prices 5 and 5 give "$5.00", prices 5 and 7.5 give "$5.00 - $7.50", and no priced
            // package gives an empty string.
            priceRange = prices.Count == 0 ? "" : prices.Min() == prices.Max() ? prices.Min().ToString("C", us) : $"{prices.Min().ToString("C", us)} - {prices.Max().ToString("C", us)}";
            // Prices show only when the caller allows them and at least one available package has
            // a price.
            displayPrices = showPrices && prices.Count > 0;
        }
    }
}
