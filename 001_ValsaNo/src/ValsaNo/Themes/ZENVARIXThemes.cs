/*
 * Enumerates the two app themes, light and dark.
 */
namespace ValsaNo.Themes
{
    public enum ZENVARIXThemes
    {
        Light,
        Dark
    }
}
