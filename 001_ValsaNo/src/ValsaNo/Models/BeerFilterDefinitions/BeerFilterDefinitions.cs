using Newtonsoft.Json;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    /// <summary>
    /// Says whether a filter picks one value, several, or uses its own input.
    /// </summary>
    public enum BeerFilterMode
    {
        SingleSelection,
        MultiSelect,
        Other
    }

    /// <summary>
    /// Beer filtering types. Keep in line with the ZENVARIX.API BeerFilterType enum and service API  URI behavior
    /// </summary>
    public enum BeerFilterType
    {
        /// <summary>
        /// Must match the service enum named above; reordering changes the implicit numeric values.
        /// </summary>
        Loyalty,
        Package,
        ABV,
        Color,
        Country,
        NewLast,
        Style,
        Rating,
        BottleSize,
        Search
    }

    public enum BeerPackageGroup
    {
        all,
        drafts,
        bottles,
        none
    }

    public enum NewLastType
    {
        newArrival,
        lastCall
    }

    public enum BeerColor
    {
        Light,
        Amber,
        Brown,
        Dark
    }

    public enum BottleSizeGroup
    {
        smallBottles,
        largeBotles,
        cans
    }
}
