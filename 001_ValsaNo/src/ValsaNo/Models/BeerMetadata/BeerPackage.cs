/*
 * Holds a package type's id, name and units value, and whether it is draft.
 */
namespace ValsaNo.Models.BeerMetadata
{
    public class BeerPackage
    {
        public int packageId { get; set; }
        public string packageName { get; set; }
        public float units { get; set; }
        public bool isDraft { get; set; }
    }
}
