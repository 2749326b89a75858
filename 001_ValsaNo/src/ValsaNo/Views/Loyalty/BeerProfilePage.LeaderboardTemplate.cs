/*
 * Builds the beer profile's leaderboard view in code. The view is a vertical stack with four
 * parts: a message shown according to Podium, the Podium list, a break row, and the NearMe list.
 * Each list renders its items through the leaderboardItem template, and the break row and NearMe
 * list show or hide together with ShowBreak. Static values come from FindResource, which searches
 * parentValues first and then the application resources, so parentValues should be filled before
 * LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValsaNo.Views.Loyalty {

    public partial class BeerProfilePage : ValsaNo.Views.ZENVARIXLoyaltyContentPage<ValsaNo.ViewModels.BeerProfileViewModel> {

        private sealed partial class LeaderboardTemplate {

            /// <summary>
            /// Resource scopes searched in array order. Each entry is used through its Resources if
            /// it is a VisualElement, or directly if it is a ResourceDictionary; any other entry is
            /// skipped. When null, only application resources are searched.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new, separate tree. None of the bindings names a source, so they
            /// resolve against whatever BindingContext the returned root inherits.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new StackLayout();
                // Gives the root its own name scope, so names registered inside this tree stay
                // apart from those of the host page.
                NameScope.SetNameScope(root, new NameScope());
                root.Spacing = 0d;

                var unavailableSection = new StackLayout();
                unavailableSection.Style = (Style)FindResource("SectionBody");
                unavailableSection.HorizontalOptions = LayoutOptions.Center;
                unavailableSection.Padding = new Thickness((double)FindResource("Spacing3x"));
                // Visibility comes from passing the Podium value through the converter stored
                // under listEmpty.
                unavailableSection.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Podium", converter: (IValueConverter)FindResource("listEmpty")));

                var unavailableLabel = new Label();
                unavailableLabel.Style = (Style)FindResource("SectionBodyText");
                unavailableLabel.HorizontalTextAlignment = TextAlignment.Center;
                unavailableLabel.FontSize = (double)FindResource("FontSizeL");
                unavailableLabel.Text = "Leaderboard not currently available";
                unavailableSection.Children.Add(unavailableLabel);
                root.Children.Add(unavailableSection);

                var podiumList = new StackLayout();
                podiumList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Podium"));
                // The template is looked up once, here, while the width below uses dynamic
                // resources and follows later changes to leaderboardWidth.
                podiumList.SetValue(BindableLayout.ItemTemplateProperty, FindResource("leaderboardItem"));
                podiumList.Spacing = 0d;
                podiumList.SetDynamicResource(VisualElement.MinimumWidthRequestProperty, "leaderboardWidth");
                podiumList.SetDynamicResource(VisualElement.WidthRequestProperty, "leaderboardWidth");
                podiumList.Padding = (Thickness)FindResource("profileMargin9");
                podiumList.Margin = (Thickness)FindResource("profileMargin2");
                // Rows do not take touches, so taps pass through to the elements behind them.
                podiumList.InputTransparent = true;
                root.Children.Add(podiumList);

                var breakSection = new StackLayout();
                breakSection.Spacing = 0d;
                breakSection.Padding = (Thickness)FindResource("profileMargin9");
                // Bound to the same ShowBreak property as the NearMe list, so both appear and
                // disappear together.
                breakSection.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBreak"));

                var breakRow = new StackLayout();
                breakRow.Orientation = StackOrientation.Horizontal;
                breakRow.BackgroundColor = (Color)FindResource("BgOverlay1");

                var leftArrow = new Label();
                leftArrow.Style = (Style)FindResource("SectionBodyText");
                leftArrow.HorizontalTextAlignment = TextAlignment.End;
                leftArrow.VerticalOptions = LayoutOptions.CenterAndExpand;
                leftArrow.WidthRequest = (double)FindResource("Spacing10x");
                leftArrow.Opacity = 0.3;
                leftArrow.FontFamily = (string)FindResource("FontAwesomeSolid");
                leftArrow.FontSize = (double)FindResource("FontSizeS");
                // The text is a glyph code drawn in the font from the FontAwesomeSolid resource.
                leftArrow.Text = "\uF103";
                breakRow.Children.Add(leftArrow);

                var breakText = new Label();
                breakText.Style = (Style)FindResource("SectionBodyText");
                breakText.HorizontalOptions = LayoutOptions.StartAndExpand;
                breakText.Text = "";
                breakRow.Children.Add(breakText);

                var rightArrow = new Label();
                rightArrow.Style = (Style)FindResource("SectionBodyText");
                rightArrow.HorizontalTextAlignment = TextAlignment.End;
                rightArrow.VerticalOptions = LayoutOptions.CenterAndExpand;
                rightArrow.WidthRequest = (double)FindResource("Spacing7x");
                rightArrow.Opacity = 0.3;
                rightArrow.FontFamily = (string)FindResource("FontAwesomeSolid");
                rightArrow.FontSize = (double)FindResource("FontSizeS");
                rightArrow.Margin = (Thickness)FindResource("profileMargin10");
                rightArrow.Text = "\uF103";
                breakRow.Children.Add(rightArrow);
                breakSection.Children.Add(breakRow);

                var underline = new BoxView();
                underline.Style = (Style)FindResource("SectionHeaderUnderline");
                underline.Color = (Color)FindResource("BgOverlay2");
                breakSection.Children.Add(underline);
                root.Children.Add(breakSection);

                var nearMeList = new StackLayout();
                nearMeList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("NearMe"));
                nearMeList.SetValue(BindableLayout.ItemTemplateProperty, FindResource("leaderboardItem"));
                nearMeList.Spacing = 0d;
                nearMeList.SetDynamicResource(VisualElement.MinimumWidthRequestProperty, "leaderboardWidth");
                nearMeList.SetDynamicResource(VisualElement.WidthRequestProperty, "leaderboardWidth");
                nearMeList.Padding = (Thickness)FindResource("profileMargin9");
                nearMeList.InputTransparent = true;
                // The NearMe list is laid out like the Podium list except for its margin.
                nearMeList.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBreak"));
                root.Children.Add(nearMeList);

                return root;
            }

            /// <summary>
            /// The first scope that holds the key wins. For example, with parentValues set to a
            /// page and then a dictionary, the page's value is returned even when the dictionary
            /// has the same key. The application is searched only after every parent misses.
            /// Callers cast the result, so a value of another type fails at the cast and not here.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        // When the parent is not a VisualElement, or its Resources is null, the
                        // parent is tried as a ResourceDictionary itself.
                        ResourceDictionary resources = (parent as VisualElement)?.Resources ?? parent as ResourceDictionary;
                        if (resources != null && resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                // Also reached when Application.Current is null and no parent held the key.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
