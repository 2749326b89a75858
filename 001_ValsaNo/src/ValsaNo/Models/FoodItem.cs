namespace ValsaNo.Models
{
    /// <summary>
    /// A dish of a store's food menu; grouping is the category path whose last ','-part is shown
    /// </summary>
    public class FoodItem : ICollectionModel
    {
        public int foodId { get; set; }
        public string foodName { get; set; }
        public string grouping { get; set; }
        public int categoryOrdinal { get; set; }
        public double price { get; set; }
        public bool showPrice { get; set; }
        public string descriptionShort { get; set; }
        public string imageUrl { get; set; }
        public string thumbnailImageUrl { get; set; }
        public FoodNutrition nutrition { get; set; }

        public int id => foodId;
    }

    public class FoodNutrition
    {
        public string caloriesTotal { get; set; }
        public string fatTotal { get; set; }
        public string carbsTotal { get; set; }
    }
}
