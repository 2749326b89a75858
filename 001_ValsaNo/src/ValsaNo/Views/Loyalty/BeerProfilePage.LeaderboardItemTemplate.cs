/*
 * Builds the visual tree for one leaderboard row in code: a horizontal row holding a right-aligned
 * rank, a truncating name and the points, with an underline below. Styles, sizes and colours are
 * looked up by key through FindResource, which searches the elements in parentValues before the
 * application resources. parentValues therefore has to be set before LoadDataTemplate runs if
 * resources defined on the page are needed. Text and colours are bound to the item's BgColor,
 * rank, name, TextColor and points properties.
 */
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Loyalty
{
    public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
    {
        private sealed partial class LeaderboardItemTemplate
        {
            /// <summary>
            /// Elements whose resources are searched first, in array order; when null, only
            /// application resources are searched.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var root = new StackLayout
                {
                    Spacing = 0d
                };

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                row.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));

                var rankLabel = new Label
                {
                    Style = (Style)FindResource("SectionBodyText"),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = (double)FindResource("Spacing10x"),
                    TextColor = (Color)FindResource("FgTrans")
                };
                // The "{0:n0}" format groups digits and drops decimals, so a rank of 12345 shows
                // as "12,345" under an English culture.
                rankLabel.SetBinding(Label.TextProperty, new Binding("rank", stringFormat: "{0:n0}"));
                row.Children.Add(rankLabel);

                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0d
                };

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("SectionBodyText"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("name"));
                nameLabel.FontFamily = (string)FindResource("RobotoMedium");
                // Unlike the rank label's fixed FgTrans colour, the name colour comes from each
                // item.
                nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                // FillAndExpand gives the name the leftover width, and tail truncation keeps a
                // long name from pushing the points out of the row.
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                details.Children.Add(nameLabel);

                var pointsLabel = new Label
                {
                    Style = (Style)FindResource("SectionBodyText"),
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                pointsLabel.SetBinding(Label.TextProperty, new Binding("points", stringFormat: "{0:n0}"));
                pointsLabel.Margin = (Thickness)FindResource("profileMargin10");
                details.Children.Add(pointsLabel);

                row.Children.Add(details);
                root.Children.Add(row);

                var underline = new BoxView
                {
                    Style = (Style)FindResource("SectionHeaderUnderline"),
                    Color = (Color)FindResource("BgOverlay2")
                };
                root.Children.Add(underline);

                return root;
            }

            /// <summary>
            /// Returns the first match for key; the caller's cast throws if the stored value has a
            /// different type.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are not VisualElements, or that have null Resources, are
                        // skipped rather than causing a failure.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                // A key found nowhere throws here, so LoadDataTemplate fails instead of building a
                // partly styled row.
                throw new KeyNotFoundException($"Resource '{key}' not found.");
            }
        }
    }
}
