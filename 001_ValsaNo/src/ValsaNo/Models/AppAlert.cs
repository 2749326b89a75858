namespace ValsaNo.Models
{
    /// <summary>
    /// A message shown on the home page; severity is critical, warning or info
    /// </summary>
    public class AppAlert : SelectableListItem
    {
        public string title { get; set; }
        public string bodyText { get; set; }
        public string bannerText { get; set; }
        public string severity { get; set; }
    }
}
