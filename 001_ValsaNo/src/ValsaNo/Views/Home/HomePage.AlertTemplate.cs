/*
 * Builds in code the data template that draws one alert item on the home page: a black stacked
 * layout with a title, a banner text and a bordered details link. Styles, spacings and font sizes
 * are looked up by key through a helper, and the texts and colours bind to each item's properties.
 * Tapping the layout runs a command from the page's context with the item as parameter.
 */
using Xamarin.Forms;

namespace ValsaNo.Views.Home
{
    public partial class HomePage : ZENVARIXContentPage
    {
        /// <summary>
        /// Page-level entries win over application entries with the same key; the application
        /// dictionary is used only when the page has no dictionary or lacks the key.
        /// </summary>
        private object GetTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateAlertTemplate()
        {
            // The factory runs once per created view, so each alert item gets its own controls and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                var alertLayout = new StackLayout
                {
                    Style = (Style)GetTemplateResource("SectionBody"),
                    BackgroundColor = Color.Black,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0
                };

                var tap = new TapGestureRecognizer();
                // The command path is resolved against ViewHomePage, not the item, whose binding
                // context is the alert itself; the "." binding passes that alert object as the
                // parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAlertCommand", source: ViewHomePage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                alertLayout.GestureRecognizers.Add(tap);

                // This is an unboxing cast, so the resource must be stored as a double; a boxed
                // int would throw here.
                var spacing = (double)GetTemplateResource("Spacing2x");
                // With a spacing of 16, the title gets 16 left, top and right and 0 below, so it
                // sits directly on the banner text.
                var titleMargin = new Thickness(spacing, spacing, spacing, 0);
                alertLayout.Resources.Add("titleMargin", titleMargin);

                var titleLabel = new Label
                {
                    Style = (Style)GetTemplateResource("SectionHeaderTitle"),
                    Margin = titleMargin
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
                titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                titleLabel.FontSize = (double)GetTemplateResource("FontSizeL");
                alertLayout.Children.Add(titleLabel);

                var bodyLayout = new StackLayout
                {
                    Style = (Style)GetTemplateResource("SectionBody"),
                    BackgroundColor = Color.Black,
                    Spacing = 0
                };

                var bannerLabel = new Label
                {
                    Style = (Style)GetTemplateResource("SectionBodyText")
                };
                bannerLabel.SetBinding(Label.TextProperty, new Binding("bannerText"));
                bannerLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                bodyLayout.Children.Add(bannerLabel);

                // The scale and the translation are render transforms and do not change the space
                // the layout reserves for the frame.
                var detailsFrame = new Frame
                {
                    Style = (Style)GetTemplateResource("BorderedFrame"),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Scale = 0.8,
                    TranslationX = (double)GetTemplateResource("Spacing2x")
                };

                var detailsContent = new StackLayout
                {
                    Style = (Style)GetTemplateResource("BorderedFrameContent")
                };

                var detailsLabel = new Label
                {
                    Style = (Style)GetTemplateResource("BorderedFrameText"),
                    Text = "VIEW DETAILS"
                };
                detailsLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                detailsContent.Children.Add(detailsLabel);

                var arrowLabel = new Label
                {
                    Style = (Style)GetTemplateResource("CellActionArrow"),
                    FontSize = (double)GetTemplateResource("FontSizeS"),
                    Text = "\uF054"
                };
                arrowLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                // A local value wins over a style setter, so this clears any margin that
                // CellActionArrow sets.
                arrowLabel.Margin = new Thickness(0);
                detailsContent.Children.Add(arrowLabel);

                detailsFrame.Content = detailsContent;
                bodyLayout.Children.Add(detailsFrame);
                alertLayout.Children.Add(bodyLayout);

                return alertLayout;
            });
        }
    }
}
