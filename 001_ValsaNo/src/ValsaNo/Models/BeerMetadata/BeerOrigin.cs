/*
 * Holds an origin's id, name and image reference, and whether it is in the USA.
 */
namespace ValsaNo.Models.BeerMetadata
{
    public class BeerOrigin
    {
        public int originId { get; set; }
        public string originName { get; set; }
        public bool isUSA { get; set; }
        public string originImage { get; set; }
    }
}
