namespace ValsaNo.Models
{
    /// <summary>
    /// A row of the side menu: the page it opens and its title; a disabled row does nothing when tapped
    /// </summary>
    public class HomeMenuItem : SelectableListItem
    {
        public MenuItemType ItemType { get; set; }
        public string Title { get; set; }
        public bool Disabled { get; set; }
        public string AutomationId => "Menu" + ItemType;
    }
}
