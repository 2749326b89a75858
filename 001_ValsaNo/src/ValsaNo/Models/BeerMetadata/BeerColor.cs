/*
 * Holds a beer colour's SRM value, colour code and colour name.
 */
namespace ValsaNo.Models.BeerMetadata
{
    public class BeerColor
    {
        public int srm { get; set; }
        public string colorCode { get; set; }
        public string colorName { get; set; }
    }
}
