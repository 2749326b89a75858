/*
 * Builds one purchase row in code: a two-column grid with a package-name label on the left and a
 * formatted purchase-date label on the right. Both labels get their values from bindings on the
 * row's binding context. Spacing and label styles are looked up by key, first in the resources of
 * the objects in parentValues, then in the application's resources.
 */
using Xamarin.Forms;

namespace ValsaNo.Views.Beers
{
    /// <summary>
    /// The view to display the Detail page for Beers.
    /// </summary>
    public partial class BeerDetailPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Builds the row that shows a purchase: package name and purchase date.
        /// </summary>
        private sealed partial class PurchaseItemTemplate
        {
            /// <summary>
            /// Objects whose resources are searched in array order, where the first match wins;
            /// null skips straight to application resources.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new grid and labels, so every row gets its own view tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    ColumnSpacing = (double)FindResource("Spacing1x")
                };
                // Star widths share the free width in a 1.1 to 1.3 ratio: with 240 units free,
                // column 0 gets 110 and column 1 gets 130.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.3, GridUnitType.Star) });

                var packageLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = (double)FindResource("Spacing1x")
                };
                Grid.SetColumn(packageLayout, 0);
                var packageLabel = new Label
                {
                    Style = (Style)FindResource("valueStyle")
                };
                packageLabel.SetBinding(Label.TextProperty, new Binding("packageName"));
                packageLayout.Children.Add(packageLabel);
                grid.Children.Add(packageLayout);

                var dateLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetColumn(dateLayout, 1);
                var dateLabel = new Label
                {
                    Style = (Style)FindResource("valueStyle")
                };
                // The format gives a leading space, then the abbreviated month, a two-digit day
                // and a four-digit year, in the current culture.
                dateLabel.SetBinding(Label.TextProperty, new Binding("datePurchased", stringFormat: " {0:MMM dd, yyyy}"));
                dateLayout.Children.Add(dateLabel);
                grid.Children.Add(dateLayout);

                return grid;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Reading IsResourcesCreated first skips parents that have no resource
                        // dictionary before their Resources property is touched.
                        if (parent is IResourcesProvider provider
                            && provider.IsResourcesCreated
                            && provider.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null
                    && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // Reached when no parent and no application resource holds the key.
                return null;
            }
        }
    }
}
