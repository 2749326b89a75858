/*
 * Holds a referral's recipient email address and message.
 */
namespace ValsaNo.Models
{
    public class LoyaltyReferral
    {
        public string recipientEmailAddress { get; set; }
        public string recipientMessage { get; set; }
    }
}
