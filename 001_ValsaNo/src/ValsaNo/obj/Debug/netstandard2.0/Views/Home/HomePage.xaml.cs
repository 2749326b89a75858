using System.Linq;
using Xamarin.Forms;

namespace ValsaNo.Views.Home {
    public partial class HomePage : global::ValsaNo.ZENVARIXContentPage {

        private sealed partial class SectionHeaderTemplate {

            internal object LoadDataTemplate() {
                var sectionHeader = new StackLayout();
                sectionHeader.Style = (Style)FindResource("SectionBody");
                sectionHeader.BackgroundColor = Color.Black;
                sectionHeader.VerticalOptions = LayoutOptions.StartAndExpand;
                sectionHeader.Margin = new Thickness(0d);
                sectionHeader.Padding = new Thickness(0d);
                sectionHeader.Spacing = 0d;

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ViewAlertCommand", source: parentValues.OfType<HomePage>().FirstOrDefault()));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                sectionHeader.GestureRecognizers.Add(tapGesture);

                var titleMargin = new Thickness(
                    (double)FindResource("Spacing2x"),
                    (double)FindResource("Spacing2x"),
                    (double)FindResource("Spacing2x"),
                    0d);
                sectionHeader.Resources.Add("titleMargin", titleMargin);

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 0);
                titleLabel.Style = (Style)FindResource("SectionHeaderTitle");
                titleLabel.Margin = titleMargin;
                titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
                titleLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                titleLabel.FontSize = (double)FindResource("FontSizeL");
                sectionHeader.Children.Add(titleLabel);

                var sectionBody = new StackLayout();
                sectionBody.Style = (Style)FindResource("SectionBody");
                sectionBody.BackgroundColor = Color.Black;
                sectionBody.Spacing = 0d;

                var bannerLabel = new Label();
                bannerLabel.Style = (Style)FindResource("SectionBodyText");
                bannerLabel.SetBinding(Label.TextProperty, new Binding("bannerText"));
                bannerLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                sectionBody.Children.Add(bannerLabel);

                var detailsFrame = new Frame();
                detailsFrame.Style = (Style)FindResource("BorderedFrame");
                detailsFrame.VerticalOptions = LayoutOptions.End;
                detailsFrame.HorizontalOptions = LayoutOptions.End;
                detailsFrame.Scale = 0.8;
                detailsFrame.TranslationX = (double)FindResource("Spacing2x");

                var detailsContent = new StackLayout();
                detailsContent.Style = (Style)FindResource("BorderedFrameContent");

                var detailsLabel = new Label();
                detailsLabel.Style = (Style)FindResource("BorderedFrameText");
                detailsLabel.Text = "VIEW DETAILS";
                detailsLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                detailsContent.Children.Add(detailsLabel);

                var arrowLabel = new Label();
                arrowLabel.Style = (Style)FindResource("CellActionArrow");
                arrowLabel.FontSize = (double)FindResource("FontSizeS");
                arrowLabel.Text = "\uF054";
                arrowLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                arrowLabel.Margin = new Thickness(0d);
                detailsContent.Children.Add(arrowLabel);

                detailsFrame.Content = detailsContent;
                sectionBody.Children.Add(detailsFrame);
                sectionHeader.Children.Add(sectionBody);
                return sectionHeader;
            }

            private object FindResource(string key) {
                foreach (var value in parentValues) {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;
                return null;
            }
        }
    }
}
