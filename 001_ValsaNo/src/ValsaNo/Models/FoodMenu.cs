using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// A named food menu of a store and its dishes
    /// </summary>
    public class FoodMenu : SelectableListItem, ICollectionModel
    {
        public string name { get; set; }
        public IEnumerable<FoodItem> foodItems { get; set; }

        public int id => name?.GetHashCode() ?? 0;

        public override string ToString() => name;
    }
}
