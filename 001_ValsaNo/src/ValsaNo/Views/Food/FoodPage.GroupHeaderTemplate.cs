/*
 * Builds in code the header cell for each category group of the food list. LoadDataTemplate
 * creates a new view tree on each call: a row holding the category title and two arrow labels,
 * then an underline. Sizes, styles and margins come from the page's static resources through root,
 * so root must be set before it is called. The bindings resolve against the group's binding
 * context, reading its Key and IsExpand values.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaNo.Converters;
using ValsaNo.ViewModels;
using ValsaNo.Models;

namespace ValsaNo.Views.Food
{
    public partial class FoodPage : ZENVARIXLocationContentPage<FoodViewModel, FoodItem, FoodItem>
    {
        /// <summary>
        /// Builds the category header of the food list: the category name and an arrow showing whether it is open
        /// </summary>
        private sealed class GroupHeaderTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Page whose static resources FindResource reads; if it is null, FindResource throws a
            /// NullReferenceException.
            /// </summary>
            internal FoodPage root;

            internal object LoadDataTemplate()
            {
                var flexLayout = new FlexLayout
                {
                    Direction = FlexDirection.Column,
                    Padding = (Thickness)FindResource("foodHeaderMargin")
                };
                // A dynamic resource keeps the background in step with later changes to "Bg",
                // while values from FindResource are read once, when the cell is built.
                flexLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "Bg");

                var getFoodCategoryName = new FoodCategoryNameConverter();
                var invertBool = new InvertBooleanConverter();
                // The bindings below use the converter instances directly, so these entries only
                // make them reachable by key from the layout's resources.
                flexLayout.Resources.Add("getFoodCategoryName", getFoodCategoryName);
                flexLayout.Resources.Add("invertBool", invertBool);

                var stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                // Left margin only. The cast expects Spacing1x to hold a double, otherwise it
                // throws an InvalidCastException.
                var headerTitleMargin = new Thickness((double)FindResource("Spacing1x"), 0d, 0d, 0d);
                stackLayout.Resources.Add("headerTitleMargin", headerTitleMargin);

                var titleLabel = new Label
                {
                    Style = (Style)FindResource("SectionHeaderTitle"),
                    Margin = headerTitleMargin
                };
                // The group's Key goes through the converter to become the category name shown as
                // the title.
                titleLabel.SetBinding(Label.TextProperty, new Binding("Key", converter: getFoodCategoryName));
                stackLayout.Children.Add(titleLabel);

                var collapsedArrow = new Label
                {
                    Style = (Style)FindResource("CellActionArrow"),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness((double)FindResource("Spacing1x")),
                    FontSize = (double)FindResource("FontSizeL"),
                    Rotation = 0d
                };
                // The arrows swap with IsExpand: this unrotated one shows when IsExpand is false,
                // and the 90° one below when it is true.
                collapsedArrow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpand", converter: invertBool));
                stackLayout.Children.Add(collapsedArrow);

                var expandedArrow = new Label
                {
                    Style = (Style)FindResource("CellActionArrow"),
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness((double)FindResource("Spacing1x")),
                    FontSize = (double)FindResource("FontSizeL"),
                    Rotation = 90d
                };
                expandedArrow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpand"));
                stackLayout.Children.Add(expandedArrow);

                flexLayout.Children.Add(stackLayout);

                flexLayout.Children.Add(new BoxView
                {
                    Style = (Style)FindResource("SectionHeaderUnderline")
                });

                // The result is wrapped in a ViewCell because the list's templates must produce
                // cells, not bare views.
                return new ViewCell
                {
                    View = flexLayout
                };
            }

            /// <summary>
            /// Every call looks the key up again, so no values are cached between calls.
            /// </summary>
            private object FindResource(string key) => root.LookupStaticResource(key);
        }
    }
}
