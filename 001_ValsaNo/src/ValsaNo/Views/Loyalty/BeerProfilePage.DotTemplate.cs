/*
 * Builds a template for small rounded dot frames whose background color binds to each item's
 * DotColor, sizing them from the Spacing2x resource found on the page first, then
 * application-wide.
 */
using ValsaNo.Views;
using Xamarin.Forms;
using Xamarin.Essentials;
using ValsaNo.Models;
using ValsaNo.ViewModels;

namespace ValsaNo.Views.Loyalty
{
    public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
    {
        private DataTemplate CreateDotTemplate()
        {
            // The factory runs once per displayed item, so every item gets its own Frame.
            return new DataTemplate(() =>
            {
                var dot = new Frame
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    CornerRadius = 5f,
                    WidthRequest = FindDoubleResource("Spacing2x"),
                    HeightRequest = FindDoubleResource("Spacing2x"),
                    Padding = new Thickness(1d)
                };
                dot.SetBinding(VisualElement.BackgroundColorProperty, "DotColor");
                return dot;
            });
        }

        private double FindDoubleResource(string key)
        {
            // Page resources take precedence; either cast needs the stored value to be a double.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (double)value;
            return (double)Application.Current.Resources[key];
        }
	}
}
