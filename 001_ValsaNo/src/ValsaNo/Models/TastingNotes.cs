/*
 * Pairs a beer id with free-text tasting notes, which the two-argument constructor sets together.
 */
namespace ValsaNo.Models
{
    public class TastingNotes
    {
        public TastingNotes()
        {
        }

        public TastingNotes(int beer, string noteText)
        {
            beerId = beer;
            notes = noteText;
        }

        public int beerId { get; set; }
        public string notes { get; set; }
    }
}
