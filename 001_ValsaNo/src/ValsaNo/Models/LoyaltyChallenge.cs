/*
 * Wraps a Challenge as a selectable list item, copying its id, name and state into its own
 * properties while keeping a reference to the source; id returns the challenge id.
 */
namespace ValsaNo.Models
{
    public class LoyaltyChallenge : SelectableListItem, ICollectionModel
    {
        public int challengeId { get; set; }
        public string challengeName { get; set; }
        public string state { get; set; }
        public Challenge challenge { get; set; }

        public LoyaltyChallenge(Challenge source)
        {
            challengeId = source.challengeId;
            challengeName = source.challengeName;
            state = source.state;
            challenge = source;
        }

        public int id { get { return challengeId; } }
    }
}
