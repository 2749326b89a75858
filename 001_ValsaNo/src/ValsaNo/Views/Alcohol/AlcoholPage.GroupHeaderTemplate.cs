/*
 * Builds in code the header cell for a grouped alcohol list: a column that holds a title row and
 * an underline. The title shows the group's Key passed through a category-name converter. Two
 * arrow labels bound to IsExpand take turns being visible: the unturned one while the group is
 * collapsed, and the one turned 90 degrees while it is expanded. Styles, sizes and margins come
 * from FindResource, which checks the page's resources before the application's.
 */
using ValsaNo.Converters;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Alcohol
{
    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {
        /// <summary>
        /// Page resources win over application resources with the same key; a key found in neither
        /// makes the application indexer throw.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each cast below expects the resource to hold that exact type (a Thickness, a double or a
        /// Style); a resource of any other type throws InvalidCastException.
        /// </summary>
        private object LoadGroupHeaderTemplate()
        {
            var cell = new ViewCell();

            var headerLayout = new FlexLayout
            {
                Direction = FlexDirection.Column,
                Margin = (Thickness)FindResource("alcoholHeaderMargin")
            };
            // The converters are kept in the layout's own resources and read back by key for the
            // title and arrow bindings below.
            headerLayout.Resources.Add("getAlcoholCategoryName", new AlcoholCategoryNameConverter());
            headerLayout.Resources.Add("invertBool", new InvertBooleanConverter());

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            var headerTitleMargin = new Thickness((double)FindResource("Spacing1x"), 0d, 0d, 0d);
            titleRow.Resources.Add("headerTitleMargin", headerTitleMargin);

            var titleLabel = new Label
            {
                Style = (Style)FindResource("SectionHeaderTitle"),
                Margin = headerTitleMargin
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Key", converter: (IValueConverter)headerLayout.Resources["getAlcoholCategoryName"]));
            titleRow.Children.Add(titleLabel);

            var collapsedArrow = new Label
            {
                Style = (Style)FindResource("CellActionArrow"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness((double)FindResource("Spacing1x")),
                FontSize = (double)FindResource("FontSizeL"),
                Rotation = 0d
            };
            // Visible only while IsExpand is false. The expanded arrow binds the same value
            // without a converter, so exactly one of the two arrows shows.
            collapsedArrow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsExpand", converter: (IValueConverter)headerLayout.Resources["invertBool"]));
            titleRow.Children.Add(collapsedArrow);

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
            titleRow.Children.Add(expandedArrow);

            headerLayout.Children.Add(titleRow);

            var underline = new BoxView
            {
                Style = (Style)FindResource("SectionHeaderUnderline")
            };
            headerLayout.Children.Add(underline);

            cell.View = headerLayout;
            return cell;
        }
    }
}
