using System.Collections.Generic;
using Xamarin.Forms;

namespace ValsaNo.Models
{
    public class Challenge
    {
        public int challengeId { get; set; }
        public string challengeName { get; set; }
        public string description { get; set; }
        public string state { get; set; }      // contains "completed" once done
        public bool complete { get; set; }
        public int progress { get; set; }
        public int progressTotal { get; set; }
        public int progressCount { get; set; }  // times completed
        public List<ChallengeItem> challengeItems { get; set; } = new List<ChallengeItem>();
    }

    /// <summary>
    /// One step of a challenge; itemType is a ChallengeItemType name and payload its details (beers, food, text)
    /// </summary>
    public class ChallengeItem : SelectableListItem
    {
        public string itemType { get; set; }
        public string itemName { get; set; }
        public dynamic payload { get; set; }
        public string imageURL { get; set; }
        public bool complete { get; set; }
        public int count { get; set; }

        public bool multiComplete => count > 1;
        public string icon => complete ? "\uf058" : "\uf111";
        public Color iconColor => ResourceColor(complete ? "Accent" : "Fg", Color.Default);
    }
}
