/*
 * Builds the food detail page in code: page-local styles come first because later lookups use
 * them, then an image with a name and price overlay above a scrolling description and nutrition
 * grid.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using ValsaNo.Models;
using ValsaNo.Views;
using ValsaNo.Converters;
using FFImageLoading.Forms;

namespace ValsaNo.Views.Food
{
    public partial class FoodDetailPage : ZENVARIXContentPage
    {
        StackLayout layoutNutritionInformation;
        Grid gridNutritionInformation;

        object FindStaticResource(string key)
        {
            // Page resources take precedence over application resources.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();

            // Page resources
            var clipFrame = new Style(typeof(Frame));
            clipFrame.Setters.Add(new Setter { Property = Grid.RowProperty, Value = 0 });
            clipFrame.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            clipFrame.Setters.Add(new Setter { Property = Layout.IsClippedToBoundsProperty, Value = true });
            clipFrame.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 0f });
            clipFrame.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) });
            clipFrame.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            Resources.Add("clipFrame", clipFrame);

            Resources.Add("labelMargin", new Thickness((double)FindStaticResource("Spacing2x"), 0, 0, 0));

            var labelStyle = new Style(typeof(Label)) { BasedOn = (Style)FindStaticResource("SectionBodyText") };
            labelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = FindStaticResource("RobotoMedium") });
            labelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = FindStaticResource("labelMargin") });
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("FontSizeM") });
            labelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            Resources.Add("labelStyle", labelStyle);

            Resources.Add("valueMargin", new Thickness(0, 0, (double)FindStaticResource("Spacing2x"), 0));

            var valueStyle = new Style(typeof(Label));
            valueStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = FindStaticResource("valueMargin") });
            valueStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            valueStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.End });
            Resources.Add("valueStyle", valueStyle);

            Resources.Add("detailMargin1", new Thickness(0, (double)FindStaticResource("Spacing1x"), 0, 0));
            Resources.Add("detailMargin2", new Thickness((double)FindStaticResource("Spacing2x"), 0, (double)FindStaticResource("Spacing2x"), 0));
            Resources.Add("detailMargin3", new Thickness((double)FindStaticResource("Spacing3x"), 0, (double)FindStaticResource("Spacing3x"), (double)FindStaticResource("Spacing3x")));
            Resources.Add("detailMargin4", new Thickness(0, (double)FindStaticResource("Spacing3x"), 0, 0));
            Resources.Add("detailMargin5", new Thickness(0, (double)FindStaticResource("IconXS"), 0, (double)FindStaticResource("Spacing4x")));

            var detectString = new StringDetectionConverter();
            Resources.Add("detectString", detectString);

            BackgroundColor = (Color)FindStaticResource("Bg");
            Title = "Food Details";

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(7, GridUnitType.Star) });

            // Food image
            var imageFrame = new Frame
            {
                Style = (Style)FindStaticResource("clipFrame"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 1)
            };
            Grid.SetRow(imageFrame, 0);
            imageFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgUnderlay2");

            var foodImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                LoadingPlaceholder = "zenvarix_stamp.png",
                ErrorPlaceholder = "zenvarix_stamp.png"
            };
            foodImage.SetBinding(CachedImage.SourceProperty, "FoodItem.imageUrl");
            imageFrame.Content = foodImage;
            rootGrid.Children.Add(imageFrame);

            // Name and price overlay
            var headerFrame = new Frame
            {
                Style = (Style)FindStaticResource("clipFrame"),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(headerFrame, 0);

            var headerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = (Color)FindStaticResource("BlackTrans"),
                Padding = (Thickness)FindStaticResource("detailMargin1")
            };
            Grid.SetRow(headerLayout, 0);

            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = (double)FindStaticResource("Spacing1x"),
                Margin = (Thickness)FindStaticResource("detailMargin2"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            var nameLabel = new Label
            {
                Style = (Style)FindStaticResource("SectionHeaderTitle"),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)FindStaticResource("ZENVARIXTan")
            };
            nameLabel.SetBinding(Label.TextProperty, "FoodItem.foodName");
            titleLayout.Children.Add(nameLabel);

            var priceLabel = new Label
            {
                Style = (Style)FindStaticResource("SectionHeaderTitle"),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                MinimumWidthRequest = (double)FindStaticResource("FontSizeTokens"),
                TextColor = (Color)FindStaticResource("ZENVARIXTan"),
                LineBreakMode = LineBreakMode.NoWrap
            };
            priceLabel.SetBinding(Label.TextProperty, "FoodItem.price", stringFormat: "{0:C2}");
            priceLabel.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.showPrice");
            titleLayout.Children.Add(priceLabel);

            headerLayout.Children.Add(titleLayout);

            var headerUnderline = new BoxView();
            headerUnderline.SetDynamicResource(VisualElement.StyleProperty, "SectionHeaderUnderline");
            headerLayout.Children.Add(headerUnderline);

            headerFrame.Content = headerLayout;
            rootGrid.Children.Add(headerFrame);

            // Description and nutrition information
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 1);

            layoutNutritionInformation = new StackLayout
            {
                Margin = (Thickness)FindStaticResource("detailMargin3"),
                Spacing = 0
            };

            var descriptionLabel = new Label
            {
                Style = (Style)FindStaticResource("SectionBodyText"),
                Margin = (Thickness)FindStaticResource("detailMargin4")
            };
            descriptionLabel.SetBinding(Label.TextProperty, "FoodItem.descriptionShort");
            layoutNutritionInformation.Children.Add(descriptionLabel);

            gridNutritionInformation = new Grid
            {
                Margin = (Thickness)FindStaticResource("detailMargin5"),
                RowSpacing = 0
            };

            var nutritionTitle = new Label
            {
                Style = (Style)FindStaticResource("SectionHeaderTitle"),
                Text = "Nutrition Information"
            };
            Grid.SetRow(nutritionTitle, 0);
            Grid.SetColumn(nutritionTitle, 0);
            Grid.SetColumnSpan(nutritionTitle, 2);
            gridNutritionInformation.Children.Add(nutritionTitle);

            var underlineLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(underlineLayout, 0);
            Grid.SetColumn(underlineLayout, 0);
            Grid.SetColumnSpan(underlineLayout, 2);
            var nutritionUnderline = new BoxView();
            nutritionUnderline.SetDynamicResource(VisualElement.StyleProperty, "SectionHeaderUnderline");
            underlineLayout.Children.Add(nutritionUnderline);
            gridNutritionInformation.Children.Add(underlineLayout);

            var nutritionBackground = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(nutritionBackground, 1);
            Grid.SetColumn(nutritionBackground, 0);
            Grid.SetColumnSpan(nutritionBackground, 2);
            Grid.SetRowSpan(nutritionBackground, 3);
            nutritionBackground.SetDynamicResource(BoxView.ColorProperty, "BgOverlay1");
            gridNutritionInformation.Children.Add(nutritionBackground);

            var caloriesLabel = new Label { Style = (Style)FindStaticResource("labelStyle"), Text = "Calories" };
            Grid.SetRow(caloriesLabel, 1);
            Grid.SetColumn(caloriesLabel, 0);
            caloriesLabel.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.caloriesTotal", converter: detectString);
            gridNutritionInformation.Children.Add(caloriesLabel);

            var fatLabel = new Label { Style = (Style)FindStaticResource("labelStyle"), Text = "Fat" };
            Grid.SetRow(fatLabel, 2);
            Grid.SetColumn(fatLabel, 0);
            fatLabel.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.fatTotal", converter: detectString);
            gridNutritionInformation.Children.Add(fatLabel);

            var carbsLabel = new Label { Style = (Style)FindStaticResource("labelStyle"), Text = "Carbohydrates" };
            Grid.SetRow(carbsLabel, 3);
            Grid.SetColumn(carbsLabel, 0);
            carbsLabel.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.carbsTotal", converter: detectString);
            gridNutritionInformation.Children.Add(carbsLabel);

            var caloriesValue = new Label { Style = (Style)FindStaticResource("valueStyle") };
            Grid.SetRow(caloriesValue, 1);
            Grid.SetColumn(caloriesValue, 1);
            caloriesValue.SetBinding(Label.TextProperty, "FoodItem.nutrition.caloriesTotal");
            caloriesValue.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.caloriesTotal", converter: detectString);
            gridNutritionInformation.Children.Add(caloriesValue);

            var fatValue = new Label { Style = (Style)FindStaticResource("valueStyle") };
            Grid.SetRow(fatValue, 2);
            Grid.SetColumn(fatValue, 1);
            fatValue.SetBinding(Label.TextProperty, "FoodItem.nutrition.fatTotal", stringFormat: "{0}g");
            fatValue.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.fatTotal", converter: detectString);
            gridNutritionInformation.Children.Add(fatValue);

            var carbsValue = new Label { Style = (Style)FindStaticResource("valueStyle") };
            Grid.SetRow(carbsValue, 3);
            Grid.SetColumn(carbsValue, 1);
            carbsValue.SetBinding(Label.TextProperty, "FoodItem.nutrition.carbsTotal", stringFormat: "{0}g");
            carbsValue.SetBinding(VisualElement.IsVisibleProperty, "FoodItem.nutrition.carbsTotal", converter: detectString);
            gridNutritionInformation.Children.Add(carbsValue);

            layoutNutritionInformation.Children.Add(gridNutritionInformation);
            scrollView.Content = layoutNutritionInformation;
            rootGrid.Children.Add(scrollView);

            Content = rootGrid;
        }
    }
}
