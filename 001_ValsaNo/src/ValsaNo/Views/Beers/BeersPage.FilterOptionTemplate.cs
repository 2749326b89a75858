/*
 * Builds the row template for a list of filter options on the beer page, where each row binds to
 * one option item. The template factory runs once for every cell the list creates, and each run
 * builds a fresh layout from named style and size resources fetched through findResource. The row
 * shows an optional cached image, the option name, and then either a remove icon or a selection
 * marker, chosen by the item's id. The selection marker shows checkbox icons for multi-select
 * items or circle icons otherwise, each with a selected and an unselected form driven by
 * IsSelected.
 */
namespace ValsaNo.Views.Beers {
    using Microsoft.AppCenter.Analytics;
    using MonkeyCache.SQLite;
    using System;
    using FFImageLoading.Cache;
    using FFImageLoading.Forms;
    using ValsaNo.Models;
    using ValsaNo.Services;
    using ValsaNo.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Essentials;

    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer> {

        /// <summary>
        /// Looks in the page's own resources first, so a page entry overrides an application-wide
        /// one with the same key; otherwise it falls back to the application dictionary, whose
        /// indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        private object findResource(string key) {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value)) {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Every value read through findResource is fixed when a cell is built, while
        /// SetDynamicResource values keep following later changes to that resource.
        /// </summary>
        private DataTemplate createFilterOptionTemplate() {
            // The lambda is called again for each new cell, so no view instance is shared between
            // rows; all bindings resolve against that row's item.
            return new DataTemplate(() => {
                var itemLayout = new StackLayout {
                    Spacing = 0,
                    Margin = new Thickness(0),
                    HeightRequest = (double)this.findResource("FontSizeXXL"),
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill
                };
                var tapRecognizer = new TapGestureRecognizer();
                // The command comes from the bound item's optionTapped property, so each option
                // supplies its own tap handler and the tap covers the whole row, not just the
                // name.
                tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "optionTapped");
                itemLayout.GestureRecognizers.Add(tapRecognizer);

                var rowLayout = new StackLayout {
                    Style = (Style)this.findResource("SectionHeader"),
                    Margin = (Thickness)this.findResource("smallEndMargin"),
                    VerticalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(0)
                };

                // CacheType.All keeps images in memory and on disk for up to 90 days, and
                // RetryCount 0 means a failed download is not attempted again; blank.png shows
                // while the image loads.
                var optionImage = new CachedImage {
                    CacheType = CacheType.All,
                    CacheDuration = TimeSpan.FromDays(90),
                    Style = (Style)this.findResource("filterImage"),
                    LoadingPlaceholder = "blank.png",
                    RetryCount = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFit
                };
                optionImage.SetBinding(CachedImage.SourceProperty, "imageUrl");
                // Items without an image hide the image view, so the name sits at the start of the
                // row.
                optionImage.SetBinding(VisualElement.IsVisibleProperty, "hasImage");
                rowLayout.Children.Add(optionImage);

                var nameLabel = new Label {
                    Style = (Style)this.findResource("SectionBodyText"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = (double)this.findResource("FontSizeL"),
                    Margin = (Thickness)this.findResource("mStartMargin")
                };
                nameLabel.SetBinding(Label.TextProperty, "name");
                nameLabel.SetBinding(Label.TextColorProperty, "TextColor");
                rowLayout.Children.Add(nameLabel);

                var removeLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };
                // The remove view and the select view both read id through the positiveInt
                // resource and differ only in the parameter, True here and False below, so which
                // of them shows for a given id depends on that converter.
                removeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("id", converter: (IValueConverter)this.findResource("positiveInt"), converterParameter: "True"));
                var removeIcon = new Label {
                    Style = (Style)this.findResource("IconFontSolid"),
                    FontSize = (double)this.findResource("FontSizeM"),
                    Text = "\uF00D",
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 2, 0)
                };
                // Highlight is a dynamic resource, so the icon color changes along with the theme
                // without the cell being rebuilt.
                removeIcon.SetDynamicResource(Label.TextColorProperty, "Highlight");
                removeLayout.Children.Add(removeIcon);
                rowLayout.Children.Add(removeLayout);

                var selectLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };
                selectLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("id", converter: (IValueConverter)this.findResource("positiveInt"), converterParameter: "False"));

                var multiSelectLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Multi-select items use the box icons; the single-select circles below bind
                // isMultiSelect through the inverse resource.
                multiSelectLayout.SetBinding(VisualElement.IsVisibleProperty, "isMultiSelect");
                var checkedBoxIcon = new Label {
                    Style = (Style)this.findResource("IconFont"),
                    FontSize = (double)this.findResource("FontSizeM"),
                    Text = "\uF14A",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                checkedBoxIcon.SetDynamicResource(Label.TextColorProperty, "Accent");
                // The checked icon binds IsSelected directly, and the empty icon reads it through
                // the inverse resource, so the two are meant to alternate as the selection
                // changes.
                checkedBoxIcon.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
                multiSelectLayout.Children.Add(checkedBoxIcon);
                var emptyBoxIcon = new Label {
                    Style = (Style)this.findResource("IconFont"),
                    FontSize = (double)this.findResource("FontSizeM"),
                    Text = "\uF0C8",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                emptyBoxIcon.SetDynamicResource(Label.TextColorProperty, "Fg");
                emptyBoxIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)this.findResource("inverse")));
                multiSelectLayout.Children.Add(emptyBoxIcon);
                selectLayout.Children.Add(multiSelectLayout);

                var singleSelectLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Fill
                };
                singleSelectLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("isMultiSelect", converter: (IValueConverter)this.findResource("inverse")));
                var checkedCircleIcon = new Label {
                    Style = (Style)this.findResource("IconFont"),
                    FontSize = (double)this.findResource("FontSizeM"),
                    Text = "\uF058",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                checkedCircleIcon.SetDynamicResource(Label.TextColorProperty, "Accent");
                checkedCircleIcon.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
                singleSelectLayout.Children.Add(checkedCircleIcon);
                var emptyCircleIcon = new Label {
                    Style = (Style)this.findResource("IconFont"),
                    FontSize = (double)this.findResource("FontSizeM"),
                    Text = "\uF111",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                emptyCircleIcon.SetDynamicResource(Label.TextColorProperty, "Fg");
                emptyCircleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: (IValueConverter)this.findResource("inverse")));
                singleSelectLayout.Children.Add(emptyCircleIcon);
                selectLayout.Children.Add(singleSelectLayout);

                rowLayout.Children.Add(selectLayout);
                itemLayout.Children.Add(rowLayout);

                // The underline is added to the outer layout after the row, so it sits below the
                // content inside the height requested from FontSizeXXL.
                var underline = new BoxView {
                    Style = (Style)this.findResource("SectionHeaderUnderline"),
                    Margin = new Thickness(0)
                };
                underline.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");
                itemLayout.Children.Add(underline);

                // Wrapping the layout in a ViewCell gives a cell that a ListView can host.
                return new ViewCell { View = itemLayout };
            });
        }
    }
}
