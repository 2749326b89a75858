/*
 * Enum keys for saved loyalty profile and beer filter preferences.
 */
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
