/*
 * Gathers string keys used across the app: App Center custom property names, MessagingCenter
 * message names, the secure storage key for the token, and preference names grouped by store,
 * loyalty member and settings. These values act as storage and subscription keys, so renaming one
 * means data saved under the old name is no longer found.
 */
namespace ValsaNo
{
    public class AppCenterCustomPropertyNames
    {
        public const string SignedIn = "ZENVARIXLoyaltySignedIn";
        public const string LoyaltyNumber = "ZENVARIXLoyaltyCardNumber";
        public const string CurrentStore = "ZENVARIXStoreID";
    }

    public class MessageNames
    {
        public const string LocationChanged = "LocationChanged";
        /// <summary>
        /// UserAuthority sends this after a login and the following profile fetch both succeed.
        /// </summary>
        public const string LoyaltyUserLoggedIn = "LoyaltyUserLoggedIn";
        /// <summary>
        /// Sent when the token is cleared, always followed by LoyaltyUserTokenRefresh.
        /// </summary>
        public const string LoyaltyUserLoggedOut = "LoyaltyUserLoggedOut";
        /// <summary>
        /// UserAuthority sends this whenever it sets or clears the token.
        /// </summary>
        public const string LoyaltyUserTokenRefresh = "LoyaltyUserTokenRefresh";
        public const string ShakeGestureTriggered = "ShakeGestureTriggered";
        public const string AppThemeChanged = "AppThemeChanged";
        public const string DevModeChanged = "DevModeChanged";
        public const string NetworkChanged = "NetworkChanged";
        public const string ServerChanged = "ServerChanged";
        public const string SetScreenOrientation = "SetScreenOrientation";
    }

    public class SecureStorageKeyNames
    {
        /// <summary>
        /// UserAuthority stores the loyalty token as JSON under this key.
        /// </summary>
        public const string Token = "Token";        
    }

    public class PreferenceKeyShareNames
    {
        public const string CurrentStore = "CurrentStore";
        public const string LoyaltyMember = "LoyaltyMember";
        public const string Settings = "Settings";
    }

    public class PreferenceLoyaltyMemberKeyNames
    {
        public const string IsLoggedIn = "IsLoggedIn";
        public const string Token = "Token";
        public const string CheckInCode = "CheckInCode";
    }
    public class PreferenceCurrentStoreKeyNames
    {
        public const string CurrentStoreID = "CurrentStoreID";
        public const string CurrentStoreName = "CurrentStoreName";
        public const string CurrentStorePrices = "CurrentStorePrices";
        public const string CurrentStoreLegal = "CurrentStoreLegal";
        public const string CurrentStoreCache = "CurrentStoreCache";
    }

    public class PreferenceSettingsKeyNames
    {
        public const string DevMode = "DevMode";
        public const string UseDevServer = "UseDevServer";
        public const string CurrentMajorMinor = "CurrentMajorMinor";
    }  
}
