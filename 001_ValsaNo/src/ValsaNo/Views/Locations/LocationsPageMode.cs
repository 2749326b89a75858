/*
 * Separates browsing locations from using the page as a picker.
 */
namespace ValsaNo.Views.Locations
{
    public enum LocationsPageMode
    {
        Browser,
        Picker
    }
}
