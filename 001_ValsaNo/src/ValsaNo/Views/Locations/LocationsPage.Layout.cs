/*
 * Builds the locations page in code: a search header in grid row 0, and in row 1 a list or
 * no-results pane stacked with a hidden map. Most content comes from bindings to view-model
 * properties.
 */
using Plugin.Permissions.Abstractions;
using ValsaNo.Converters;
using ValsaNo.Views.Locations;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Locations
{
    public partial class LocationsPage : ZENVARIXContentPage
    {
        private LocationsPage BrowseLocationsPage;
        private ToolbarItem viewSwitch;
        private Entry searchBarStoreSearch;
        private Label clearSearchButton;
        private StackLayout listViewLocations;
        private ListView listViewLocationItems;
        private ScrollView noResultsPane;
        private StackLayout mapViewLocations;
        private Map map;

        /// <summary>
        /// Checks the page's own resources first, then falls back to the application's resources.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Resources must be added before later lookups read them; for example, valueStyle reads
        /// valueMargin.
        /// </summary>
        private void InitializeComponent()
        {
            BrowseLocationsPage = this;
            SetBinding(TitleProperty, new Binding("Title"));
            this.SetDynamicResource(BackgroundColorProperty, "Bg");

            Resources.Add("viewSwitcherIcon", "MAP");
            Resources.Add("closePickerIcon", "CLOSE");
            Resources.Add("topRowMargin", new Thickness((double)FindStaticResource("Spacing3x"), 0, 0, 0));
            Resources.Add("searchPadding", new Thickness((double)FindStaticResource("Spacing2x"), 0, 0, 0));
            Resources.Add("clearSearchMargin", new Thickness((double)FindStaticResource("Spacing2x"), 0, (double)FindStaticResource("Spacing3x"), 0));
            Resources.Add("smallStartMargin", new Thickness((double)FindStaticResource("Spacing0x"), (double)FindStaticResource("Spacing0x"), 0, 0));
            Resources.Add("locationMargin1", new Thickness((double)FindStaticResource("Spacing1x"), (double)FindStaticResource("Spacing3x"), (double)FindStaticResource("Spacing1x"), 0));
            Resources.Add("locationMargin2", new Thickness((double)FindStaticResource("Spacing1x"), 0, 0, 0));
            Resources.Add("locationMargin3", new Thickness(0, (double)FindStaticResource("Spacing1x"), 0, 0));
            Resources.Add("locationMargin4", new Thickness((double)FindStaticResource("Spacing2x"), (double)FindStaticResource("Spacing1x"), 0, 0));
            Resources.Add("locationMargin5", new Thickness(0, (double)FindStaticResource("Spacing1x"), 0, (double)FindStaticResource("Spacing2_5x")));
            Resources.Add("locationMargin6", new Thickness(0, 0, 0, (double)FindStaticResource("Spacing0x")));
            Resources.Add("valueMargin", new Thickness((double)FindStaticResource("Spacing2_5x"), 0, 0, 0));

            var valueStyle = new Style(typeof(Label));
            valueStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindStaticResource("Fg") });
            valueStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource("RobotoMedium") });
            valueStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("FontSizeXS") });
            valueStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = FindStaticResource("valueMargin") });
            Resources.Add("valueStyle", valueStyle);
            Resources.Add("inverse", new InvertBooleanConverter());
            Resources.Add("uppercase", new StringUppercaseConverter());

            viewSwitch = new ToolbarItem { AutomationId = "ButtonSwitchLocationView" };
            viewSwitch.Clicked += viewSwitch_Clicked;
            ToolbarItems.Add(viewSwitch);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0
            };
            grid.SetDynamicResource(BackgroundColorProperty, "Bg");
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength((double)FindStaticResource("RowHeightL")) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Padding = (Thickness)FindStaticResource("topRowMargin")
            };
            Grid.SetRow(headerRow, 0);
            Grid.SetColumn(headerRow, 0);

            var searchIcon = new Label
            {
                Style = (Style)FindStaticResource("IconFontSolid"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = (double)FindStaticResource("FontSizeBody"),
                Text = "\uF002"
            };
            headerRow.Children.Add(searchIcon);

            searchBarStoreSearch = new Entry { AutomationId = "EntrySearchStore" };
            searchBarStoreSearch.TextChanged += searchBarStoreSearch_TextChanged;
            searchBarStoreSearch.SetDynamicResource(BackgroundColorProperty, "Bg");
            searchBarStoreSearch.SetDynamicResource(Entry.TextColorProperty, "Fg");
            searchBarStoreSearch.SetDynamicResource(Entry.PlaceholderColorProperty, "FgTrans");
            searchBarStoreSearch.Placeholder = "Search for ZENVARIX locations";
            searchBarStoreSearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchBarStoreSearch.Margin = (Thickness)FindStaticResource("searchPadding");
            searchBarStoreSearch.VerticalOptions = LayoutOptions.Center;
            searchBarStoreSearch.SetBinding(IsEnabledProperty, new Binding("IsInitialized"));
            searchBarStoreSearch.IsTextPredictionEnabled = false;
            headerRow.Children.Add(searchBarStoreSearch);

            var clearSearchPane = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                Padding = (Thickness)FindStaticResource("clearSearchMargin")
            };
            var clearSearchTap = new TapGestureRecognizer();
            clearSearchTap.Tapped += clearSearchTapped;
            clearSearchPane.GestureRecognizers.Add(clearSearchTap);

            clearSearchButton = new Label
            {
                Style = (Style)FindStaticResource("IconFontSolid"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = (double)FindStaticResource("FontSizeBody"),
                Text = "\uF00D",
                Opacity = 0.2
            };
            clearSearchPane.Children.Add(clearSearchButton);
            headerRow.Children.Add(clearSearchPane);
            grid.Children.Add(headerRow);

            var headerUnderline = new BoxView
            {
                Style = (Style)FindStaticResource("SectionHeaderUnderline")
            };
            Grid.SetRow(headerUnderline, 0);
            Grid.SetColumn(headerUnderline, 0);
            headerUnderline.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");
            grid.Children.Add(headerUnderline);

            listViewLocations = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(listViewLocations, 1);
            Grid.SetColumn(listViewLocations, 0);

            listViewLocationItems = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None
            };
            listViewLocationItems.SetBinding(ListView.ItemsSourceProperty, new Binding("displayCollection"));
            listViewLocationItems.SetBinding(ListView.RefreshCommandProperty, new Binding("ForceLoadCollectionCommand"));
            listViewLocationItems.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            listViewLocationItems.ItemTemplate = new DataTemplate(CreateLocationCell);
            listViewLocationItems.ItemTapped += listViewLocations_onItemSelected;
            listViewLocationItems.SetBinding(IsVisibleProperty, new Binding("listEmpty", converter: (IValueConverter)FindStaticResource("inverse")));
            listViewLocations.Children.Add(listViewLocationItems);

            var refreshView = new RefreshView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding("ForceLoadCollectionCommand"));
            refreshView.SetBinding(IsVisibleProperty, new Binding("listEmpty"));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            var refreshColor = new OnPlatform<Color>
            {
                Android = Color.FromRgba(0.8549019694328308, 0.6666666865348816, 0d, 1d),
                iOS = Color.FromRgba(1d, 0.843137264251709, 0.30980393290519714, 1d)
            };
            refreshView.RefreshColor = refreshColor;

            noResultsPane = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var noResultsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            var noResultsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noResultsLabel.SetValue(View.MarginProperty, FindStaticResource("Spacing3x"));
            noResultsLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoMedium");
            noResultsLabel.FontSize = (double)FindStaticResource("FontSizeL");
            noResultsLabel.SetBinding(Label.TextProperty, new Binding("NoResultsLanguage"));
            noResultsLayout.Children.Add(noResultsLabel);
            noResultsPane.Content = noResultsLayout;
            refreshView.Content = noResultsPane;
            listViewLocations.Children.Add(refreshView);
            grid.Children.Add(listViewLocations);

            mapViewLocations = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            Grid.SetRow(mapViewLocations, 1);
            Grid.SetColumn(mapViewLocations, 0);

            map = new Map
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                InitialCameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new Position(39.8283, -98.5795), 2.5, 0, 0)),
                MyLocationEnabled = false
            };
            map.InfoWindowClicked += Map_InfoWindowClicked;
            var pinsBehavior = new BindingPinsBehavior();
            pinsBehavior.SetBinding(BindingPinsBehavior.ValueProperty, new Binding("pinCollection"));
            map.Behaviors.Add(pinsBehavior);
            mapViewLocations.Children.Add(map);
            grid.Children.Add(mapViewLocations);

            Content = grid;
        }
    }
}
