/*
 * Modes for the beer details view model and kinds of popup.
 */
namespace ValsaNo.ViewModels
{
    public enum BeerDetailsMode
    {
        Browse,
        LoyaltyList,
        NoPackages,
        RandomBeer
    }

    public enum PopupType
    {
        Loading,
        Message,
        ConfirmationDialog
    }
}
