/*
 * Holds a single ordering URL string.
 */
namespace ValsaNo.Models
{
    public class OrderLink
    {
        public string orderURL { get; set; }
    }
}
