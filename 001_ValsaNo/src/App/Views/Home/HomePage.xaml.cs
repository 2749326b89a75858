using Xamarin.Forms;
using ValsaNo.Services;
using ValsaNo.Graphics;
using ValsaNo.ViewModels.Home;
using ValsaNo.ViewModels.Flights;
using Xamarin.Essentials;
using ValsaNo.ViewModels.DriverState;
using Rg.Plugins.Popup.Services;
using AdvancedTimer.Forms.Plugin.Abstractions;
using FFImageLoading.Svg.Forms;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms.Xaml;
using ValsaNo.Models;

namespace ValsaNo.Views.Home
{
    public partial class HomePage : ZENVARIXContentPage
	{
        // ----------------------------------------
        // load - data
        // ----------------------------------------

		public Xamarin.Forms.View LoadDataTemplate()
		{
            var spacing2x = (double)LookupResource("Spacing2x");
            var titleMargin = new Thickness(spacing2x, spacing2x, spacing2x, 0.0);

            var alertLayout = new StackLayout
            {
                Style = (Style)LookupResource("SectionBody"),
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0.0),
                Padding = new Thickness(0.0),
                Spacing = 0.0
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewAlertCommand", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            alertLayout.GestureRecognizers.Add(tapGesture);

            alertLayout.Resources.Add("titleMargin", titleMargin);

            var titleLabel = new Label();
            Grid.SetRow(titleLabel, 0);
            Grid.SetColumn(titleLabel, 0);
            titleLabel.Style = (Style)LookupResource("SectionHeaderTitle");
            titleLabel.Margin = titleMargin;
            titleLabel.SetBinding(Label.TextProperty, "title");
            titleLabel.SetBinding(Label.TextColorProperty, "TextColor");
            titleLabel.FontSize = (double)LookupResource("FontSizeL");
            alertLayout.Children.Add(titleLabel);

            var bodyLayout = new StackLayout
            {
                Style = (Style)LookupResource("SectionBody"),
                BackgroundColor = Color.Black,
                Spacing = 0.0
            };

            var bannerLabel = new Label
            {
                Style = (Style)LookupResource("SectionBodyText")
            };
            bannerLabel.SetBinding(Label.TextProperty, "bannerText");
            bannerLabel.SetBinding(Label.TextColorProperty, "TextColor");
            bodyLayout.Children.Add(bannerLabel);

            var detailsFrame = new Frame
            {
                Style = (Style)LookupResource("BorderedFrame"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Scale = 0.8,
                TranslationX = spacing2x
            };

            var detailsContent = new StackLayout
            {
                Style = (Style)LookupResource("BorderedFrameContent")
            };

            var detailsLabel = new Label
            {
                Style = (Style)LookupResource("BorderedFrameText"),
                Text = "VIEW DETAILS"
            };
            detailsLabel.SetBinding(Label.TextColorProperty, "TextColor");
            detailsContent.Children.Add(detailsLabel);

            var arrowLabel = new Label
            {
                Style = (Style)LookupResource("CellActionArrow"),
                FontSize = (double)LookupResource("FontSizeS"),
                Text = "\uF054"
            };
            arrowLabel.SetBinding(Label.TextColorProperty, "TextColor");
            arrowLabel.Margin = new Thickness(0.0);
            detailsContent.Children.Add(arrowLabel);

            detailsFrame.Content = detailsContent;
            bodyLayout.Children.Add(detailsFrame);
            alertLayout.Children.Add(bodyLayout);

            return alertLayout;
		}

        object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
