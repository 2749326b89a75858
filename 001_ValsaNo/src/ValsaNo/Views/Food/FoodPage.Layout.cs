/*
 * Builds the page's views in code: a loading spinner until IsInitialized, then a grouped
 * two-column food list, or a pull-to-refresh message when listEmpty is true.
 */
namespace ValsaNo.Views.Food {
    using Syncfusion.DataSource;
    using Syncfusion.Licensing;
    using Syncfusion.ListView.XForms;
    using ValsaNo.Converters;
    using ValsaNo.ViewModels;
    using ValsaNo.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class FoodPage : ValsaNo.Views.ZENVARIXLocationContentPage<ValsaNo.ViewModels.FoodViewModel, ValsaNo.Models.FoodItem, ValsaNo.Models.FoodItem> {
        
        private SfListView listViewFood;
        private GridLayout gridLayout;
        private ScrollView noResultsPane;

        private void InitializeComponent() {
            ResourceDictionary resources = new ResourceDictionary();
            Resources = resources;

            Thickness valueMargin = new Thickness(
                (double)LookupStaticResource("Spacing1x"),
                0,
                (double)LookupStaticResource("Spacing1x"),
                0);
            resources.Add("valueMargin", valueMargin);

            Thickness foodHeaderMargin = new Thickness(
                0,
                (double)LookupStaticResource("Spacing1x"),
                0,
                (double)LookupStaticResource("Spacing2x"));
            resources.Add("foodHeaderMargin", foodHeaderMargin);

            Style valueStyle = new Style(typeof(Label));
            valueStyle.BasedOn = (Style)LookupStaticResource("SectionBodyText");
            valueStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            valueStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            valueStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = LookupStaticResource("valueMargin") });
            resources.Add("valueStyle", valueStyle);

            InvertBooleanConverter inverse = new InvertBooleanConverter();
            resources.Add("inverse", inverse);

            SetBinding(Page.TitleProperty, new Binding("Title"));
            SetDynamicResource(VisualElement.BackgroundColorProperty, "Bg");

            StackLayout innerStackLayout = new StackLayout {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            StackLayout stackLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInitialized", converter: inverse));

            ActivityIndicator activityIndicator = new ActivityIndicator();
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInitialized", converter: inverse));
            activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Accent");
            activityIndicator.IsRunning = true;
            stackLayout.Children.Add(activityIndicator);

            Label label = new Label();
            label.Style = (Style)LookupStaticResource("SectionHeaderTitle");
            label.HorizontalOptions = LayoutOptions.Center;
            label.Text = "Loading Food...";
            stackLayout.Children.Add(label);
            innerStackLayout.Children.Add(stackLayout);

            StackLayout baseStackLayout = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill
            };
            baseStackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInitialized"));

            listViewFood = new SfListView();
            gridLayout = new GridLayout();
            noResultsPane = new ScrollView();

            Grid.SetRow(listViewFood, 0);
            Grid.SetRowSpan(listViewFood, 2);
            listViewFood.SetBinding(SfListView.ItemsSourceProperty, new Binding("displayCollection"));
            listViewFood.ItemSize = (double)LookupStaticResource("Icon3x");
            listViewFood.VerticalOptions = LayoutOptions.FillAndExpand;
            listViewFood.HorizontalOptions = LayoutOptions.FillAndExpand;
            listViewFood.SetValue(SfListView.AllowGroupExpandCollapseProperty, true);
            listViewFood.SelectionChanging += listViewFood_onItemSelected;
            listViewFood.SetDynamicResource(SfListView.SelectionBackgroundColorProperty, "Accent");
            listViewFood.GroupExpanding += listViewFood_onGroupExpanding;
            listViewFood.SetValue(SfListView.IsStickyGroupHeaderProperty, true);
            listViewFood.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.Height);
            listViewFood.Margin = (Thickness)LookupStaticResource("valueMargin");
            listViewFood.SetBinding(VisualElement.IsVisibleProperty, new Binding("listEmpty", converter: inverse));

            gridLayout.SetValue(GridLayout.SpanCountProperty, 2);
            listViewFood.SetValue(SfListView.LayoutManagerProperty, gridLayout);

            Syncfusion.DataSource.DataSource dataSource = new Syncfusion.DataSource.DataSource();
            dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "grouping" });
            listViewFood.SetValue(SfListView.DataSourceProperty, dataSource);

            GroupHeaderTemplateLoader groupHeaderLoader = new GroupHeaderTemplateLoader();
            DataTemplate groupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] {
                    groupHeaderTemplate,
                    listViewFood,
                    baseStackLayout,
                    innerStackLayout,
                    this};
            groupHeaderLoader.root = this;
            listViewFood.SetValue(SfListView.GroupHeaderTemplateProperty, groupHeaderTemplate);

            ItemTemplateLoader itemLoader = new ItemTemplateLoader();
            DataTemplate itemTemplate = new DataTemplate(itemLoader.LoadDataTemplate);
            itemLoader.parentValues = new object[] {
                    itemTemplate,
                    listViewFood,
                    baseStackLayout,
                    innerStackLayout,
                    this};
            itemLoader.root = this;
            listViewFood.SetValue(SfListView.ItemTemplateProperty, itemTemplate);

            baseStackLayout.Children.Add(listViewFood);

            RefreshView refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, new Binding("ForceLoadCollectionCommand"));
            refreshView.SetBinding(VisualElement.IsVisibleProperty, new Binding("listEmpty"));
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            refreshView.VerticalOptions = LayoutOptions.FillAndExpand;
            refreshView.RefreshColor = Device.RuntimePlatform == Device.Android
                ? Color.FromHex("#DAAA00")
                : Device.RuntimePlatform == Device.iOS
                    ? Color.FromHex("#FFD74F")
                    : default(Color);

            noResultsPane.VerticalOptions = LayoutOptions.FillAndExpand;

            StackLayout noResultsButton = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            Label noResultsLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noResultsLabel.Margin = new Thickness((double)LookupStaticResource("Spacing3x"));
            noResultsLabel.SetDynamicResource(Label.FontFamilyProperty, "RobotoMedium");
            noResultsLabel.FontSize = (double)LookupStaticResource("FontSizeL");
            noResultsLabel.SetBinding(Label.TextProperty, new Binding("NoResultsLanguage"));

            noResultsButton.Children.Add(noResultsLabel);
            noResultsPane.Content = noResultsButton;
            refreshView.Content = noResultsPane;
            baseStackLayout.Children.Add(refreshView);
            innerStackLayout.Children.Add(baseStackLayout);
            Content = innerStackLayout;
        }

        /// <summary>
        /// Checks the page's own dictionary before the application's, so keys like valueMargin only
        /// resolve once InitializeComponent has added them.
        /// </summary>
        private object LookupStaticResource(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
