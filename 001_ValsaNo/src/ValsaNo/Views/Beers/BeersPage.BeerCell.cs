/*
 * Builds the visual template for one row of the beer list as a Grid of three columns and four
 * rows. Column 0 holds a full-height color strip, column 2 a full-height arrow glyph, and column 1
 * stacks, from row 1 down, a name line with origin image and rating icons, a detail line, and a
 * package line with callouts and a price range. Every data value arrives through string-named
 * bindings resolved against the cell's BindingContext, so nothing here reads a beer directly. All
 * spacing, sizes and styles come from findResource or Application resources.
 */
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Beers
{
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer>
    {
        /// <summary>
        /// Each call returns a new, independent ViewCell tree with no data in it, so one call can
        /// serve as a template for many rows. The casts on findResource results require each key to
        /// yield a value of exactly that type (double, Thickness, Style or Color), or the cell
        /// cannot be built.
        /// </summary>
        private ViewCell createBeerCell()
        {
            // The cell's View is assigned below; BindingContext is left unset here, so the bound
            // properties only take values once a context is supplied.
            var cellBeer = new ViewCell();
            // Column widths are the FontSizeXXL resource for the strip, a star column taking all
            // leftover width for the text, and Auto for the arrow so it is only as wide as its
            // glyph. Row heights are FontSizeXL, then three rows of Spacing3_5x. Only the strip
            // and the arrow use row 0, so in column 1 that row stays empty and acts as top space
            // above the name line.
            cellBeer.View = new Grid
            {
                RowSpacing = (double)findResource("Spacing0_5x"),
                ColumnSpacing = (double)findResource("Spacing1_5x"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = (double)findResource("FontSizeXXL")},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{Width = GridLength.Auto}
                },
                RowDefinitions =
                {
                    new RowDefinition{Height=(double)findResource("FontSizeXL")},
                    new RowDefinition{Height=(double)findResource("Spacing3_5x")},
                    new RowDefinition{Height=(double)findResource("Spacing3_5x")},
                    new RowDefinition{Height=(double)findResource("Spacing3_5x")}
                },
                Children =
                {
                    //Color and country of beer
                    new BoxView
                    {

                    }.Bind(BoxView.ColorProperty,"color")
                    .Set(z=>{
                            // The strip's color comes from the "color" binding, and it occupies
                            // column 0 in every row.
                            z.SetValue(Grid.ColumnProperty,0);
                            // Row 0 together with the span below covers rows 0 through 3.
                            z.SetValue(Grid.RowProperty,0);
                            // A span of 4 equals the number of RowDefinitions, so the strip fills
                            // the cell's full height; adding a row without raising this would
                            // leave the strip short.
                            z.SetValue(Grid.RowSpanProperty,4);
                        }),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = 
                        {
                            //Origin Image
                            new FFImageLoading.Forms.CachedImage
                            {
                                // CacheType.All lets FFImageLoading keep the image in both its
                                // memory and disk caches. The Error call supplies a bundled
                                // fallback image for when loading fails, and StyleId tags the view
                                // with a fixed identifier. The two rating glyphs that follow are
                                // shown or hidden independently through "thumbsUp" and
                                // "thumbsDown", so both, either or neither can appear.
                                CacheType = FFImageLoading.Cache.CacheType.All
                            }.HeightSize("FontSizeL")
                            .WidthSize("FontSizeXXL")
                            .Aspect()
                            .RetryCount()
                            .Error("beerOriginDefault.png")
                            .Set(z=>z.StyleId = "originImage"),
                            //Beer Name
                            new Label
                            {

                            }.Style("beerItemCaptionStyle")
                            .Bind(Label.TextProperty,"beerName")
                            .Bind(Label.TextColorProperty,"TextColor")
                            .LineBreakMode(LineBreakMode.TailTruncation)
                            .Id("CellBeer"),
                            //ThumbsUp Rating Icon
                            new Label
                            {

                            }.Style("beerRatingIcon")
                            .Text("\uF164")
                            .Bind(Label.IsVisibleProperty,"thumbsUp"),
                            //ThumbsDown Rating Icon
                            new Label
                            {

                            }.Style("beerRatingIcon")
                            .Text("\uF165")
                            .Bind(Label.IsVisibleProperty,"thumbsDown"),
                        }
                    }.Set(z=>{
                            // The name line sits in the star column, so a long name is cut off
                            // with an ellipsis instead of pushing the arrow out of view.
                            z.SetValue(Grid.ColumnProperty,1);
                            // Row 1 rather than 0, so the name line starts one FontSizeXL-high row
                            // below the top of the cell.
                            z.SetValue(Grid.RowProperty,1);
                        }),
                    new Label
                    {

                    }.Style("SectionBodyText")
                    .Bind(Label.TextProperty,"detailLine")
                    .Set(z=> z.SetValue(Grid.ColumnProperty,1))
                    .Set(z=> z.SetValue(Grid.RowProperty,2))
                    .Set(z=> z.SetValue(Label.MarginProperty, (Thickness)findResource("beerDetailMargin")))
                    .Set(z=> z.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.Fill)),
                    //Package Price
                    new StackLayout{
                        Orientation = StackOrientation.Horizontal
                    }.Set(z=>z.StyleId = "gridPackagePrice")
                    .Set(z=> z.SetValue(Grid.ColumnProperty,1))
                    .Set(z=> z.SetValue(Grid.RowProperty,3))
                    .TranslationY((double)findResource("Spacing-0_5x"))
                    .Spacing((double)findResource("Spacing1x"))
                    .Children(
                        new Label
                        {
                            VerticalOptions = LayoutOptions.Start
                        }.Style("SectionBodyText")
                        .Bind(Label.TextProperty,"sizeList")
                        .Margin((Thickness)findResource("smallEndMargin"))
                        .LineBreakMode(LineBreakMode.TailTruncation)
                        .TranslationY(-2),
                        //Package Price Callouts
                        new Frame
                        {
                            BackgroundColor = Color.Black,
                        }.Style((Style)findResource("packageCalloutFrame"))
                        .Bind(Frame.IsVisibleProperty,"giveBackBeer")
                        .Content(new Label{
                            Text = "ZENVARIX Gives Back!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)findResource("packageCalloutFrameLabel")
                        }),
                        new Frame
                        {
                            BackgroundColor = (Color)Application.Current.Resources["Highlight"],
                        }.Style((Style)findResource("packageCalloutFrame"))
                        .Bind(Frame.IsVisibleProperty,"isNewArrival")
                        .Content(new Label{
                            Text = "Just Tapped!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)findResource("packageCalloutFrameLabel")
                        }),
                        new Frame
                        {
                            BackgroundColor = (Color)Application.Current.Resources["HighlightAlt"],
                        }.Style((Style)findResource("packageCalloutFrame"))
                        .Bind(Frame.IsVisibleProperty,"isLastCall")
                        .Content(new Label{
                            Text = "Last Call!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)findResource("packageCalloutFrameLabel")
                        }),
                        new Label
                        {
                            VerticalOptions = LayoutOptions.StartAndExpand,
                            HorizontalOptions = LayoutOptions.EndAndExpand
                        }.Style("SectionBodyText")
                        .Bind(Label.TextProperty,"priceRange")
                        .Bind(Label.IsVisibleProperty,"displayPrices")
                        .LineBreakMode(LineBreakMode.TailTruncation)
                        .Margin(new Thickness(0))
                    ),
                    new Label
                    {
                       
                    }.Set(z=> z.SetValue(Grid.ColumnProperty,2))
                    .Set(z=> z.SetValue(Grid.RowProperty,0))
                    .Set(z=> z.SetValue(Grid.RowSpanProperty,4))
                    .Style((Style)findResource("CellActionArrow"))
                    .Set(z=> z.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.Start))
                    .Margin((Thickness)findResource("smallHorizontalPadding"))
                    .Text("\uF054")
                }
            };
            // The package row lifts itself by the Spacing-0_5x resource. Its three callout frames
            // are each bound to their own flag, so several can show side by side. The price label
            // only appears when "displayPrices" is true, and EndAndExpand pushes it to the right
            // edge of the row.
            return cellBeer;
        }
    }
}
