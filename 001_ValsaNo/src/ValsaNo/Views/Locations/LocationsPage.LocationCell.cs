/*
 * Builds in code the visual tree for one store row: a ViewCell with a header (store name and
 * distance), an underline, and a body holding address and hours lines, an arrow, a
 * select-or-current action area and a status frame. Every style, margin, spacing and size comes
 * from GetStaticResource, which checks the page's resources before the application's and throws
 * when neither has the key. Bindings without an explicit source read the item bound to the cell.
 * The distance and button-text bindings instead read through BrowseLocationsPage's BindingContext.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValsaNo.Views.Locations
{
    public partial class LocationsPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Each call builds a fresh, independent tree and returns it as object, so every row gets
        /// its own elements and name scope.
        /// </summary>
        private object CreateLocationCell()
        {
            var cell = new ViewCell();
            var nameScope = new NameScope();
            // Giving each cell its own NameScope lets the RegisterName call below reuse
            // "buttonSetCurrent" in every cell. Registering the same name twice in one shared
            // scope would throw.
            NameScope.SetNameScope(cell, nameScope);

            var content = new StackLayout();
            // Static lookups are resolved once, here. A missing key throws KeyNotFoundException,
            // and a value of the wrong type makes the cast throw InvalidCastException.
            content.Style = (Style)GetStaticResource("Section");
            content.IsClippedToBounds = true;
            content.Margin = (Thickness)GetStaticResource("locationMargin1");
            // Zero spacing keeps the header, underline and body flush against each other. Only
            // resource margins separate them.
            content.Spacing = 0;

            var header = new StackLayout();
            header.Style = (Style)GetStaticResource("SectionHeader");

            var nameLabel = new Label();
            nameLabel.Style = (Style)GetStaticResource("SectionHeaderTitle");
            // With no source given, this path is read from the row item the cell is bound to.
            nameLabel.SetBinding(Label.TextProperty, "storeName");
            nameLabel.SetBinding(Label.TextColorProperty, "TextColor");
            header.Children.Add(nameLabel);

            var distanceIconLabel = new Label();
            distanceIconLabel.Style = (Style)GetStaticResource("SectionHeaderSubTitle");
            distanceIconLabel.Margin = new Thickness(0, 0, 0, 1);
            distanceIconLabel.Text = "\uF1B9";
            // Unlike GetStaticResource, a dynamic resource follows later replacement of the
            // "FontAwesomeSolid" entry and does not throw when the key is absent.
            distanceIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            // The explicit source means visibility comes from the page-level context, not the row
            // item. All rows therefore show or hide their distance together.
            distanceIconLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.LocationAvailable", source: BrowseLocationsPage));
            header.Children.Add(distanceIconLabel);

            var distanceLabel = new Label();
            distanceLabel.Style = (Style)GetStaticResource("SectionHeaderSubTitle");
            distanceLabel.Margin = (Thickness)GetStaticResource("locationMargin2");
            distanceLabel.SetBinding(Label.TextProperty, "storeDistanceString");
            distanceLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.LocationAvailable", source: BrowseLocationsPage));
            header.Children.Add(distanceLabel);
            content.Children.Add(header);

            var underline = new BoxView();
            underline.Style = (Style)GetStaticResource("SectionHeaderUnderline");
            content.Children.Add(underline);

            var body = new StackLayout();
            body.Style = (Style)GetStaticResource("SectionBody");
            body.Padding = new Thickness(0);
            body.SetBinding(VisualElement.BackgroundColorProperty, "BgColor");

            var detailsRow = new StackLayout();
            detailsRow.Orientation = StackOrientation.Horizontal;
            detailsRow.VerticalOptions = LayoutOptions.StartAndExpand;

            var details = new StackLayout();
            details.Orientation = StackOrientation.Vertical;
            details.HorizontalOptions = LayoutOptions.StartAndExpand;
            details.Margin = (Thickness)GetStaticResource("locationMargin3");
            // Unboxing with (double) works only if the resource is stored as a double. An int or
            // float value here would throw InvalidCastException.
            details.Spacing = (double)GetStaticResource("Spacing1x");

            var addressRow = new StackLayout();
            addressRow.Orientation = StackOrientation.Horizontal;
            addressRow.Spacing = (double)GetStaticResource("Spacing1x");

            var addressIconLabel = new Label();
            addressIconLabel.Style = (Style)GetStaticResource("SectionBodyText");
            addressIconLabel.WidthRequest = (double)GetStaticResource("FontSizeM");
            addressIconLabel.Margin = (Thickness)GetStaticResource("locationMargin4");
            addressIconLabel.HorizontalOptions = LayoutOptions.Center;
            addressIconLabel.FontSize = (double)GetStaticResource("FontSizeXS");
            addressIconLabel.HorizontalTextAlignment = TextAlignment.End;
            addressIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            // This is a glyph code rendered through the icon font set just above. It is not
            // readable text.
            addressIconLabel.Text = "\uF3C5";
            addressRow.Children.Add(addressIconLabel);

            var addressLabel = new Label();
            addressLabel.Style = (Style)GetStaticResource("SectionBodyText");
            addressLabel.SetBinding(Label.TextProperty, "addressString");
            addressRow.Children.Add(addressLabel);
            details.Children.Add(addressRow);

            var hoursRow = new StackLayout();
            hoursRow.Orientation = StackOrientation.Horizontal;
            hoursRow.Spacing = (double)GetStaticResource("Spacing1x");

            var hoursIconLabel = new Label();
            hoursIconLabel.Style = (Style)GetStaticResource("SectionBodyText");
            hoursIconLabel.WidthRequest = (double)GetStaticResource("FontSizeM");
            hoursIconLabel.Margin = (Thickness)GetStaticResource("locationMargin4");
            hoursIconLabel.HorizontalOptions = LayoutOptions.Center;
            hoursIconLabel.FontSize = (double)GetStaticResource("FontSizeXS");
            hoursIconLabel.HorizontalTextAlignment = TextAlignment.End;
            // The hours icon uses the "FontAwesome" key, while the other icons use
            // "FontAwesomeSolid".
            hoursIconLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesome");
            hoursIconLabel.Text = "\uF017";
            hoursRow.Children.Add(hoursIconLabel);

            var hoursLabel = new Label();
            hoursLabel.Style = (Style)GetStaticResource("SectionBodyText");
            hoursLabel.SetBinding(Label.TextProperty, "storeHoursText");
            hoursRow.Children.Add(hoursLabel);
            details.Children.Add(hoursRow);
            detailsRow.Children.Add(details);

            var arrowLabel = new Label();
            arrowLabel.AutomationId = "CellStore";
            arrowLabel.Style = (Style)GetStaticResource("CellActionArrow");
            arrowLabel.SetBinding(Label.TextColorProperty, "TextColor");
            detailsRow.Children.Add(arrowLabel);
            body.Children.Add(detailsRow);

            var actions = new StackLayout();
            // The action area and the status frame further down both follow displayComingSoon.
            // This one goes through the "inverse" converter and the status frame binds the value
            // directly.
            actions.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("displayComingSoon", converter: (IValueConverter)GetStaticResource("inverse")));

            var setCurrentButton = new Button();
            // Registration goes into this cell's own scope, created at the top of the method, so
            // names never collide between rows.
            nameScope.RegisterName("buttonSetCurrent", setCurrentButton);
            // StyleId is assigned only when nothing has set it yet, so an existing value is kept.
            if (setCurrentButton.StyleId == null)
            {
                setCurrentButton.StyleId = "buttonSetCurrent";
            }
            setCurrentButton.AutomationId = "ButtonSetStore";
            setCurrentButton.Style = (Style)GetStaticResource("BorderedButtonSmall");
            setCurrentButton.VerticalOptions = LayoutOptions.End;
            setCurrentButton.Margin = (Thickness)GetStaticResource("locationMargin5");
            // The handler is attached separately in every cell. No Command is bound, so the
            // storeId in CommandParameter simply travels on the button that raises Clicked.
            setCurrentButton.Clicked += buttonSetCurrent_Clicked;
            setCurrentButton.SetBinding(Button.CommandParameterProperty, "storeId");
            setCurrentButton.SetBinding(Button.TextProperty,
                new Binding("BindingContext.ButtonText", source: BrowseLocationsPage));
            // The button and the current-store frame both follow isCurrentStore. The button goes
            // through "inverse" and the frame binds directly.
            setCurrentButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("isCurrentStore", converter: (IValueConverter)GetStaticResource("inverse")));
            actions.Children.Add(setCurrentButton);

            var currentStoreFrame = new Frame();
            currentStoreFrame.Style = (Style)GetStaticResource("BorderedFrame");
            currentStoreFrame.Margin = (Thickness)GetStaticResource("locationMargin6");
            // A transparent border hides the frame outline that the "BorderedFrame" style would
            // otherwise draw.
            currentStoreFrame.BorderColor = Color.Transparent;
            currentStoreFrame.SetBinding(VisualElement.IsVisibleProperty, "isCurrentStore");

            var currentStoreRow = new StackLayout();
            currentStoreRow.Orientation = StackOrientation.Horizontal;
            currentStoreRow.HorizontalOptions = LayoutOptions.Center;
            currentStoreRow.VerticalOptions = LayoutOptions.Center;
            currentStoreRow.Spacing = 0;

            var checkLabel = new Label();
            checkLabel.Style = (Style)GetStaticResource("valueStyle");
            checkLabel.Margin = new Thickness(0);
            checkLabel.VerticalOptions = LayoutOptions.Center;
            checkLabel.Text = "\uF00C";
            checkLabel.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomeSolid");
            currentStoreRow.Children.Add(checkLabel);

            var currentStoreLabel = new Label();
            currentStoreLabel.Style = (Style)GetStaticResource("valueStyle");
            currentStoreLabel.VerticalOptions = LayoutOptions.Center;
            currentStoreLabel.Text = "THIS IS YOUR CURRENT STORE";
            currentStoreRow.Children.Add(currentStoreLabel);

            currentStoreFrame.Content = currentStoreRow;
            actions.Children.Add(currentStoreFrame);
            body.Children.Add(actions);

            var statusFrame = new Frame();
            statusFrame.Style = (Style)GetStaticResource("BorderedFrameSmall");
            statusFrame.Margin = (Thickness)GetStaticResource("locationMargin5");
            statusFrame.BorderColor = (Color)GetStaticResource("LightTrans");
            statusFrame.SetBinding(VisualElement.IsVisibleProperty, "displayComingSoon");

            var statusLabel = new Label();
            statusLabel.Style = (Style)GetStaticResource("valueStyle");
            statusLabel.HorizontalOptions = LayoutOptions.Center;
            statusLabel.VerticalOptions = LayoutOptions.Center;
            statusLabel.HorizontalTextAlignment = TextAlignment.Center;
            // A locally set TextColor takes precedence over any TextColor setter in "valueStyle",
            // so this colour wins.
            statusLabel.TextColor = (Color)GetStaticResource("LightTrans");
            statusLabel.SetBinding(Label.TextProperty,
                new Binding("statusText", converter: (IValueConverter)GetStaticResource("uppercase")));

            statusFrame.Content = statusLabel;
            body.Children.Add(statusFrame);
            content.Children.Add(body);

            // The finished tree is assigned as the cell's view. The row item given to the cell is
            // what the source-less bindings above resolve against.
            cell.View = content;
            return cell;
        }

        /// <summary>
        /// Resolves a resource key the way a StaticResource lookup would, but at run time, with
        /// page resources taking priority over application resources.
        /// </summary>
        private object GetStaticResource(string key)
        {
            // Checking the page first means a page key shadows an application key of the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            // The null-conditional guards the case where no Application instance exists yet. The
            // lookup then falls through to the throw.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            // Failing loudly keeps a missing resource from leaving a control silently unstyled.
            // Any misspelt key in CreateLocationCell surfaces here.
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
