using FFImageLoading;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using MonkeyCache.SQLite;
using Syncfusion.DataSource;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Syncfusion.SfNavigationDrawer.XForms;
using ValsaNo.Controls;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Beers {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Models.Beer, Models.ListBeer> {
        public BeersPage () {
            InitializeComponent ();

            ListView.QueryItemSize += ListView_QueryItemSize;
            ListView.GroupTemplate = new DataTemplate (() => {
                var headerGrid = new Grid {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                };

                var checkInImage = new Image {
                    Source = new SvgImageSource { ResourcePath = "ValsaNo.Assets.checkin.svg" },
                    Aspect = Aspect.Fill,
                    HeightRequest = 38,
                };

                if (Device.RuntimePlatform == Device.iOS) {
                    checkInImage.HorizontalOptions = LayoutOptions.Start;
                }

                headerGrid.Children.Add (checkInImage, 0, 0);

                var wishImage = new Image {
                    Source = new SvgImageSource { ResourcePath = "ValsaNo.Assets.whishlist.svg" },
                    Aspect = Aspect.Fill,
                    HeightRequest = 38,
                };

                if (Device.RuntimePlatform == Device.iOS) {
                    wishImage.HorizontalOptions = LayoutOptions.End;
                }

                headerGrid.Children.Add (wishImage, 1, 0);

                var layout = new StackLayout {
                    BackgroundColor = ((Color)Application.Current.Resources["DarkBrown"]),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };

                layout.Children.Add (headerGrid);

                return layout;
            });
        }

        void ListView_QueryItemSize (object sender, QueryItemSizeEventArgs e) {
            var padding = e.GroupResult.Key == "checkins" ? 0 : 100;
            e.Size = padding;
        }
    }
}
