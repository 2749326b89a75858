/*
 * Separates the full find-a-beer page from a sub-list display.
 */
namespace ValsaNo.Views.Beers
{
    public enum BeersPageMode
    {
        FindABeer,
        SubList
    }
}
