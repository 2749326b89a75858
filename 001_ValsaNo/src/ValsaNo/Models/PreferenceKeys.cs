/*
 * Enum keys for app settings preferences and their preference share names.
 */
namespace ValsaNo
{
    public enum PreferenceKeySettings
    {
        ShakeGesture,
        LightTheme,
        UISize
    }

    public enum PreferenceKeyShareName
    {
        Settings,
        FindABeer
    }
}
