/*
 * Separates a store's food page from a sub-list display.
 */
namespace ValsaNo.Views.Food
{
    public enum FoodPageMode
    {
        StoreFood,
        SubList
    }
}
