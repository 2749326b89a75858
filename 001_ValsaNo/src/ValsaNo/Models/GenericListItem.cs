namespace ValsaNo.Models
{
    /// <summary>
    /// A row of a generic list: the object it stands for and the text shown for it
    /// </summary>
    public class GenericListItem : SelectableListItem
    {
        public object source { get; set; }
        public string DisplayString { get; set; }
        public string SubTitleString { get; set; }

        public GenericListItem(object list, string title, string subTitle = null)
        {
            source = list;
            DisplayString = title;
            SubTitleString = subTitle;
        }

        public override string ToString()
        {
            return DisplayString;
        }
    }
}
