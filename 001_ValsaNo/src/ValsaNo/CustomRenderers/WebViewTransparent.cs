using Xamarin.Forms;

namespace ValsaNo.CustomRenderers
{
    /// <summary>
    /// A web view drawn without its own background, so the page's theme shows through (the platform renderers clear it)
    /// </summary>
    public class WebViewTransparent : WebView
    {
        public WebViewTransparent()
        {
            // Set in the constructor so every instance starts transparent without any XAML.
            BackgroundColor = Color.Transparent;
        }
    }
}
