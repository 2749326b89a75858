using Xamarin.Forms;

namespace ValsaNo.Themes
{
    /// <summary>
    /// The colours the app swaps when the user picks the dark theme
    /// </summary>
    public partial class ZENVARIXDark : ResourceDictionary
    {
        public ZENVARIXDark()
        {
            InitializeComponent();
        }
    }
}
