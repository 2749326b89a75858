namespace ValsaNo.Views.GiftCards
{
    /// <summary>
    /// The gift cards page the menu opens
    /// </summary>
    public class GiftCardsPage : ZENVARIXContentPage
    {
        public GiftCardsPage()
        {
            Title = "Gift Cards";
            // Bound dynamically so the background follows the "Bg" resource if it is replaced at
            // runtime.
            SetDynamicResource(BackgroundColorProperty, "Bg");
        }
    }
}
