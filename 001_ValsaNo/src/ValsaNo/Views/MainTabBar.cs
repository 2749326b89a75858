using Xamarin.Forms;

namespace ValsaNo.Views
{
    /// <summary>
    /// A main page laid out as tabs (drafts, past and current goods); App relabels them when the store changes
    /// </summary>
    public class MainTabBar : Page
    {
        public Page TabDrafts { get; set; }
        public Page TabPastGoods { get; set; }
        public Page TabCurrentGoods { get; set; }
    }
}
