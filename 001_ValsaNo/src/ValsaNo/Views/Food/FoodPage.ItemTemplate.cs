/*
 * Builds in code the list cell for one food item: a clipped grid whose single row holds a cached
 * picture with a translucent strip of name and price laid over it. Bindings name the item's
 * properties. Styles, colors and sizes come from the page's resources through root, so root must
 * be set before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaNo.Models;
using ValsaNo.ViewModels;

namespace ValsaNo.Views.Food
{
    public partial class FoodPage : ZENVARIXLocationContentPage<FoodViewModel, FoodItem, FoodItem>
    {
        /// <summary>
        /// Builds a food tile of the list: the dish's picture with its name and price over it
        /// </summary>
        private sealed class ItemTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Page that supplies the static resources; a null root makes the first lookup throw.
            /// </summary>
            internal FoodPage root;

            internal object LoadDataTemplate()
            {
                // The same placeholder shows while the picture loads and when loading fails.
                var image = new FFImageLoading.Forms.CachedImage
                {
                    Margin = 0,
                    Aspect = Aspect.AspectFill,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("zenvarix_stamp.png"),
                    ErrorPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("zenvarix_stamp.png"),
                };
                // Image and details share row 0, so the strip, added later, is drawn over the
                // picture.
                Grid.SetRow(image, 0);
                image.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "thumbnailImageUrl");

                var nameLabel = new Label
                {
                    Style = (Style)root.LookupStaticResource("valueStyle"),
                };
                nameLabel.SetBinding(Label.TextProperty, "foodName");
                // A dynamic resource lets the text color follow runtime theme changes.
                nameLabel.SetDynamicResource(Label.TextColorProperty, "ZENVARIXTan");

                var priceLabel = new Label
                {
                    Style = (Style)root.LookupStaticResource("valueStyle"),
                };
                // C2 formats as currency with two decimals in the current culture, so 12.5 shows
                // as $12.50 under en-US.
                priceLabel.SetBinding(Label.TextProperty, "price", stringFormat: "{0:C2}");
                priceLabel.SetDynamicResource(Label.TextColorProperty, "ZENVARIXTan");
                // The price hides when showPrice is false, while the name still shows.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, "showPrice");

                // End places the strip at the tile's bottom. TranslationY shifts it one unit down,
                // and the grid's clipping cuts off any overflow.
                var details = new StackLayout
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)root.LookupStaticResource("BlackTrans"),
                    Spacing = 0,
                    Margin = 0,
                    TranslationY = 1,
                    Children = {
                        nameLabel,
                        priceLabel
                    }
                };
                Grid.SetRow(details, 0);

                // The tile's height is fixed by the Icon3x resource. The casts throw if Icon3x or
                // Spacing1x is not a double.
                var grid = new Grid
                {
                    StyleId = "layoutMenu",
                    Margin = new Thickness((double)root.LookupStaticResource("Spacing1x")),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    HeightRequest = (double)root.LookupStaticResource("Icon3x"),
                    IsClippedToBounds = true,
                    Children = {
                        image,
                        details
                    }
                };
                grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "Bg");

                return new ViewCell { View = grid };
            }
        }
    }
}
