/*
 * Builds the item templates for the page's two bindable lists and looks up the styling resources
 * they use. setupLists gives packageList a template built in code and gives purchaseList one made
 * by PurchaseItemTemplate, which receives this page through parentValues. Each package item
 * becomes a two-column grid that binds a name and a price, and FindStaticResource supplies their
 * spacing and styles.
 */
using ValsaNo.ViewModels;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Beers
{
    public partial class BeerDetailPage : ZENVARIXContentPage
    {
        private void setupLists()
        {
            BindableLayout.SetItemTemplate(packageList, CreatePackageTemplate());
            BindableLayout.SetItemTemplate(purchaseList, new DataTemplate(() => new PurchaseItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
        }

        private DataTemplate CreatePackageTemplate()
        {
            // The factory runs once for each list item, so every item gets its own new grid and
            // labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = (double)FindStaticResource("Spacing1x")
                };
                // The star weights split the width 1.1 to 1.3, so the name column gets about 46
                // percent (1.1/2.4) and the price column about 54 percent.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });

                var nameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = (double)FindStaticResource("Spacing1x")
                };
                Grid.SetColumn(nameLayout, 0);
                var nameLabel = new Label
                {
                    Style = (Style)FindStaticResource("valueStyle")
                };
                nameLabel.SetBinding(Label.TextProperty, "packageName");
                nameLayout.Children.Add(nameLabel);
                grid.Children.Add(nameLayout);

                var priceLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(priceLayout, 1);
                var priceLabel = new Label
                {
                    Style = (Style)FindStaticResource("valueStyle")
                };
                // The explicit source makes this binding read DisplayPrices from BeerDetailsPage's
                // binding context instead of the package item, so one setting shows or hides every
                // price.
                priceLabel.SetBinding(Label.IsVisibleProperty, new Binding("BindingContext.DisplayPrices", source: BeerDetailsPage));
                priceLabel.SetBinding(Label.TextProperty, "displayPrice");
                priceLayout.Children.Add(priceLabel);
                grid.Children.Add(priceLayout);

                return grid;
            });
        }

        private object FindStaticResource(string key)
        {
            // Keys in the page's own dictionary take precedence over application-wide ones.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Throws if the key is also absent from the application resources.
            return Xamarin.Forms.Application.Current.Resources[key];
        }
    }
}
