/*
 * Holds a glass type's id, name and units value.
 */
namespace ValsaNo.Models.BeerMetadata
{
    public class BeerGlass
    {
        public int glassId { get; set; }
        public string glassName { get; set; }
        public float units { get; set; }
    }
}
