using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// A wine or spirit of a store; grouping is the category path whose last ','-part is shown
    /// </summary>
    public class AlcoholItem : ICollectionModel
    {
        public int alcoholId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string grouping { get; set; }
        public int categoryOrdinal { get; set; }
        public string priceRange { get; set; }
        public string imageUrl { get; set; }
        public string thumbnailImageUrl { get; set; }
        public List<Package> packages { get; set; } = new List<Package>();

        public int id => alcoholId;
        public string ItemName => name;
        public string FormattedPrice => priceRange;
    }
}
