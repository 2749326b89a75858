/*
 * Adds nothing to BaseViewModel, so its page gets every member from there.
 */
namespace ValsaNo.ViewModels
{
    public class BeerCoupleProfileViewModel : BaseViewModel
    {
    }
}
