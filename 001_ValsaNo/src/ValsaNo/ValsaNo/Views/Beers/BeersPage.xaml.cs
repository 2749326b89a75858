using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Beers
{
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer>
    {
        public BeersPage()
        {
            InitializeComponent();
        }

        protected override void DataTemplate()
        {
            cellBeer.View = new Grid
            {
                RowSpacing = (double)Resources["Spacing0_5x"],
                ColumnSpacing = (double)Resources["Spacing1_5x"],
                BackgroundColor = cellBeer.BackgroundColor,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = false,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = (GridLength)Resources["FontSizeXXL"]},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition{Height=(GridLength)Resources["FontSizeXL"]},
                    new RowDefinition{Height=(GridLength)Resources["Spacing3_5x"]},
                    new RowDefinition{Height=(GridLength)Resources["Spacing3_5x"]},
                    new RowDefinition{Height=(GridLength)Resources["Spacing3_5x"]}
                },
                Children =
                {
                    //Color and country of beer
                    new BoxView
                    {

                    }.Bind(BoxView.ColorProperty,"color")
                    .Set(z=>{
                            z.SetValue(Grid.ColumnProperty,0);
                            z.SetValue(Grid.RowProperty,0);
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
                            z.SetValue(Grid.ColumnProperty,1);
                            z.SetValue(Grid.RowProperty,1);
                        }),
                    new Label
                    {

                    }.Style("SectionBodyText")
                    .Bind(Label.TextProperty,"detailLine")
                    .Set(z=> z.SetValue(Grid.ColumnProperty,1))
                    .Set(z=> z.SetValue(Grid.RowProperty,2))
                    .Set(z=> z.SetValue(Label.MarginProperty, (Thickness)Resources["beerDetailMargin"]))
                    .Set(z=> z.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.Fill)),
                    //Package Price
                    new StackLayout{
                        Orientation = StackOrientation.Horizontal
                    }.Set(z=>z.StyleId = "gridPackagePrice")
                    .Set(z=> z.SetValue(Grid.ColumnProperty,1))
                    .Set(z=> z.SetValue(Grid.RowProperty,3))
                    .TranslationY((double)Resources["Spacing-0_5x"])
                    .Spacing((double)Resources["Spacing1x"])
                    .Children(
                        new Label
                        {
                            VerticalOptions = LayoutOptions.Start
                        }.Style("SectionBodyText")
                        .Bind(Label.TextProperty,"sizeList")
                        .Margin((Thickness)Resources["smallEndMargin"])
                        .LineBreakMode(LineBreakMode.TailTruncation)
                        .TranslationY(-2),
                        //Package Price Callouts
                        new Frame
                        {
                            BackgroundColor = Color.Black,
                        }.Style((Style)Resources["packageCalloutFrame"])
                        .Bind(Frame.IsVisibleProperty,"giveBackBeer")
                        .Content(new Label{
                            Text = "ZENVARIX Gives Back!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)Resources["packageCalloutFrameLabel"]
                        }),
                        new Frame
                        {
                            BackgroundColor = (Color)Application.Current.Resources["Highlight"],
                        }.Style((Style)Resources["packageCalloutFrame"])
                        .Bind(Frame.IsVisibleProperty,"isNewArrival")
                        .Content(new Label{
                            Text = "Just Tapped!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)Resources["packageCalloutFrameLabel"]
                        }),
                        new Frame
                        {
                            BackgroundColor = (Color)Application.Current.Resources["HighlightAlt"],
                        }.Style((Style)Resources["packageCalloutFrame"])
                        .Bind(Frame.IsVisibleProperty,"isLastCall")
                        .Content(new Label{
                            Text = "Last Call!",
                            LineBreakMode = LineBreakMode.NoWrap,
                            Style = (Style)Resources["packageCalloutFrameLabel"]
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
                    .Style((Style)Resources["CellActionArrow"])
                    .Set(z=> z.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.Start))
                    .Margin((Thickness)Resources["smallHorizontalPadding"])
                    .Text("\uF054")
                }
            };
        }

        protected override void SetListViewItemSourceBinding()
        {
            ownerListView.SetBinding(Syncfusion.ListView.XForms.SfListView.ItemsSourceProperty, $"{nameof(YourOwnBrewery)}.BeersForList");
        }
    }
}
