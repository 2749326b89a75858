using ValsaNo.Models.LoyaltyActions;

namespace ValsaNo
{
    public enum PreferenceKeyLoyaltyMember
    {
        Profile
    }

    public enum PreferenceBeerFilters
    {
        Filters
    }
}
