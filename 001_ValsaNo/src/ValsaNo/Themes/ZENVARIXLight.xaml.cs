using Xamarin.Forms;

namespace ValsaNo.Themes
{
    /// <summary>
    /// The colours the app swaps when the user picks the light theme
    /// </summary>
    public partial class ZENVARIXLight : ResourceDictionary
    {
        public ZENVARIXLight()
        {
            InitializeComponent();
        }
    }
}
