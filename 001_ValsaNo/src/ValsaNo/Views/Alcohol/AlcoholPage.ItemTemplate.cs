/*
 * Builds, in code, the list cell for one alcohol item: a ViewCell wrapping a one-row, two-column
 * grid with a cached thumbnail on the left and stacked name and price-range labels on the right.
 * LoadDataTemplate creates the views and binds them to thumbnailImageUrl, name and priceRange on
 * the cell's binding context. Every resource lookup goes through FindResource, which searches
 * parentValues before the application resources, so parentValues should be set before
 * LoadDataTemplate runs. FindDouble, FindThickness and FindGridLength convert whatever object that
 * lookup returns.
 */
namespace ValsaNo.Views.Alcohol
{
    using System;
    using System.Collections.Generic;
    using ValsaNo.Models;
    using ValsaNo.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {
        private sealed partial class AlcoholItemTemplate
        {
            /// <summary>
            /// Elements searched for resources in array order, so the first match wins; when null,
            /// lookups go straight to the application resources.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var layoutMenu = new Grid
                {
                    Margin = FindThickness("Spacing1x"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    IsClippedToBounds = true
                };

                // Each call makes a new scope on its own cell, so the name "layoutMenu" stays
                // unique per cell even though every cell registers it.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("layoutMenu", layoutMenu);
                // The registered name is copied into StyleId only when nothing has set one
                // already.
                if (layoutMenu.StyleId == null)
                {
                    layoutMenu.StyleId = "layoutMenu";
                }

                // A dynamic resource, so the grid follows later changes to "BgOverlay1", while the
                // text stack's background below reads the same key only once.
                layoutMenu.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgOverlay1");
                layoutMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = FindGridLength("IconL") });
                // The star column takes whatever width remains after the fixed icon column.
                layoutMenu.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                layoutMenu.RowDefinitions.Add(new RowDefinition { Height = FindGridLength("IconL") });

                // The same stamp image is shown while loading and when the URL fails to load.
                var image = new FFImageLoading.Forms.CachedImage
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = FindDouble("IconL"),
                    WidthRequest = FindDouble("IconL"),
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("zenvarix_stamp.png"),
                    ErrorPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("zenvarix_stamp.png")
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                // Binding paths resolve against the cell's BindingContext, which is the list item.
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("thumbnailImageUrl"));
                layoutMenu.Children.Add(image);

                var textLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = FindDouble("Spacing0x"),
                    Margin = new Thickness(0),
                    Padding = FindThickness("alcoholTitleMargin"),
                    BackgroundColor = (Color)FindResource("BgOverlay1")
                };
                Grid.SetRow(textLayout, 0);
                Grid.SetColumn(textLayout, 1);

                var labelName = new Label
                {
                    Style = (Style)FindResource("SectionHeaderTitle"),
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                labelName.SetBinding(Label.TextProperty, new Binding("name"));
                textLayout.Children.Add(labelName);

                var labelPriceRange = new Label
                {
                    Style = (Style)FindResource("SectionBodyText"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = FindThickness("smallStartMargin"),
                    FontSize = FindDouble("FontSizeM")
                };
                labelPriceRange.SetBinding(Label.TextProperty, new Binding("priceRange"));
                textLayout.Children.Add(labelPriceRange);

                layoutMenu.Children.Add(textLayout);
                // The grid becomes the cell's whole view, and the cell is returned typed as
                // object.
                cell.View = layoutMenu;
                return cell;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                // A key found nowhere aborts building the cell with this exception.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            private double FindDouble(string key)
            {
                // Throws if the resource is not convertible to a number, for example a Thickness.
                return Convert.ToDouble(FindResource(key));
            }

            private Thickness FindThickness(string key)
            {
                var value = FindResource(key);
                // A plain number becomes a uniform thickness: a resource of 8 gives 8 on all four
                // sides.
                return value is Thickness thickness ? thickness : new Thickness(Convert.ToDouble(value));
            }

            private GridLength FindGridLength(string key)
            {
                var value = FindResource(key);
                // A plain number becomes an absolute length: a resource of 48 gives a 48-unit
                // column or row, while a GridLength resource is returned unchanged.
                return value is GridLength length ? length : new GridLength(Convert.ToDouble(value));
            }
        }
    }
}
