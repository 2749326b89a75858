/*
 * Holds a beer style's id, name and SRM value; StyleString wraps one style name as a selectable
 * list item.
 */
namespace ValsaNo.Models.BeerMetadata
{
    public class BeerStyle
    {
        public int styleId { get; set; }
        public string styleName { get; set; }
        public int srm { get; set; }
    }

    public class StyleString : SelectableListItem
    {
        public StyleString(string style)
        {
            this.style = style;
        }

        public string style { get; set; }
    }
}
