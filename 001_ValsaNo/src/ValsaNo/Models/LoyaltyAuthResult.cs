/*
 * Enumerates loyalty authentication outcomes, from pending through success to unknown.
 */
namespace ValsaNo
{
    public enum LoyaltyAuthResult
    {
        Pending,
        AccountUpgradeRequired,
        InvalidCredentials,
        None,
        Success,
        Unknown
    }
}
