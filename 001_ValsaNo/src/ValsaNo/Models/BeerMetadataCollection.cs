/*
 * Lookup tables that Beer.populateMetadata searches to turn a beer's ids into names, colors and
 * images. That method skips null tables.
 */
using System.Collections.Generic;
using ValsaNo.Models.BeerMetadata;

namespace ValsaNo.Models
{
    public class BeerMetadataCollection
    {
        public IEnumerable<BeerStyle> styles { get; set; }
        public IEnumerable<BeerColor> colors { get; set; }
        public IEnumerable<BeerPackage> packages { get; set; }
        public IEnumerable<BeerOrigin> origins { get; set; }
        public IEnumerable<BeerGlass> glasses { get; set; }
    }
}
