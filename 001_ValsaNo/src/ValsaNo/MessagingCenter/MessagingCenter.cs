/*
 * Names messages for loyalty profile updates, logout and shake gestures.
 */
namespace ValsaNo
{
    public enum Message
    {
        LoyaltyProfileUpdated,
        LoyaltyUserLoggedOut,
        ShakeGestureTriggered
    }
}
