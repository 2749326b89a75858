/*
 * Builds, in code, the view tree for a filter section header on the beers page: a tappable stack
 * holding a coloured header row and an accent underline. Styles and sizes come from the resource
 * dictionaries of the elements in parentValues, then from the application, and most content binds
 * to properties of the section's binding context. Tapping invokes that context's filterTapped
 * command, passing the page view model's RightSideFilters.
 */
using System.Linq;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Beers
{
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer>
    {
        private sealed partial class FilterHeaderTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, since it is enumerated with no null check;
            /// its order decides which parent's resource wins for a shared key.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // When no BeersPage is among the parents this is null, and the command-parameter
                // binding below is built with no explicit source.
                var findABeerPage = parentValues.OfType<BeersPage>().FirstOrDefault();

                // Checks each parent's resources in array order, then Application.Current's, and
                // returns null if the key is found nowhere; the value-type casts below, such as
                // (Thickness) or (double), would then throw.
                object FindResource(string key)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                    if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                        return appValue;
                    return null;
                }

                var headerTapGesture = new TapGestureRecognizer();
                headerTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("filterTapped"));
                // With the page as source, the path walks page.BindingContext to reach
                // RightSideFilters, rather than reading it from the section item.
                headerTapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext.RightSideFilters", source: findABeerPage));

                var filterLayout = new StackLayout()
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    GestureRecognizers = { headerTapGesture }
                };
                // Binding IsAvailable hides the whole header, gesture included.
                filterLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable"));


                var headerCell = new StackLayout() { Style = (Style)FindResource("SectionHeader"), Margin = new Thickness(0), Padding = (Thickness)FindResource("sectionHeaderMargin"), Spacing = 0 };
                headerCell.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));
                headerCell.Children.Add(new Label
                {
                    Style = (Style)FindResource("SectionHeaderTitle"),
                    VerticalOptions = LayoutOptions.Center,
                }.Invoke(c => c.SetBinding(Label.TextProperty, new Binding("name"))).Invoke(c => c.SetBinding(Label.TextColorProperty, new Binding("TextColor"))));

                // Count badge showing selectedOptionCount, visible only while isActive is true;
                // EndAndExpand pushes it and the arrow label to the right edge of the row.
                var selectedCountFrame = new Frame
                {
                    Style = (Style)FindResource("BorderedFrame"),
                    Margin = (Thickness)FindResource("smallEndMargin"),
                    HeightRequest = (double)FindResource("Spacing4x"),
                    CornerRadius = 4,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = (Thickness)FindResource("smallHorizontalPadding"),
                    Content = new Label
                    {
                        Style = (Style)FindResource("SectionBodyText"),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                    }.Invoke(c => c.SetDynamicResource(Label.TextColorProperty, "Accent"))
                    .Invoke(c => c.SetBinding(Label.TextProperty, new Binding("selectedOptionCount"))),
                }.Invoke(c => c.SetDynamicResource(Frame.BorderColorProperty, "Accent"))
                .Invoke(c => c.SetBinding(VisualElement.IsVisibleProperty, new Binding("isActive")));

                headerCell.Children.Add(selectedCountFrame);
                headerCell.Children.Add(new Label
                {
                    Style = (Style)FindResource("CellActionArrow"),
                    HorizontalOptions = LayoutOptions.End,
                    FontSize = (double)FindResource("FontSizeL"),
                }.Invoke(c => c.SetBinding(Label.TextColorProperty, new Binding("TitleColor"))));


                filterLayout.Children.Add(headerCell);
                var underline = new BoxView() { Style = (Style)FindResource("SectionHeaderUnderline") };
                // A dynamic resource rather than a one-time lookup, so the underline follows
                // Accent if that resource is replaced at runtime.
                underline.SetDynamicResource(BoxView.ColorProperty, "Accent");
                filterLayout.Children.Add(underline);

                return filterLayout;

            }
        }
    }
}
