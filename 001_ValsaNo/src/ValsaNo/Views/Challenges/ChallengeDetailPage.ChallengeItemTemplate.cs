/*
 * Builds in code the view for one item of a challenge's item list. LoadChallengeItemTemplate
 * stacks a horizontal row (image, count badge, name, arrow) above an underline. Row controls bind
 * to properties of the item itself, while the tap command and the arrow's visibility bind through
 * the page's BindingContext. Every size, style and color comes from LookupResource, which checks
 * the page's resources before the application's.
 */
using FFImageLoading.Forms;

using MonkeyCache.SQLite;

using ValsaNo.Services;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Challenges
{
    public partial class ChallengeDetailPage : ZENVARIXContentPage
    {
        public ChallengeDetailPage ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// Each call builds a new view tree, so items never share controls.
        /// </summary>
        private object LoadChallengeItemTemplate ()
        {
            var itemLayout = new StackLayout { Spacing = 0 };

            var tapGesture = new TapGestureRecognizer ();
            // Inside a template the layout's BindingContext is the item, so the command is reached
            // through the page as the source; the "." binding below passes the whole item as the
            // command parameter.
            tapGesture.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.ItemSelected", source: this));
            tapGesture.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
            itemLayout.GestureRecognizers.Add (tapGesture);

            // Only the left side gets the Spacing3x inset; the top, right and bottom stay zero.
            var insetMargin = new Thickness ();
            insetMargin.Left = LookupResource<double> ("Spacing3x");
            itemLayout.Resources.Add ("insetMargin", insetMargin);

            var rowLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness (LookupResource<double> ("Spacing0x"))
            };
            rowLayout.SetBinding (VisualElement.BackgroundColorProperty, "BgColor");

            var itemImage = new CachedImage ();
            itemImage.SetBinding (CachedImage.SourceProperty, "imageURL");
            itemImage.HeightRequest = LookupResource<double> ("FontSizeXXL");
            itemImage.WidthRequest = LookupResource<double> ("FontSizeXXL");
            itemImage.Aspect = Aspect.AspectFit;
            itemImage.Margin = insetMargin;
            rowLayout.Children.Add (itemImage);

            var countFrame = new Frame {
                Style = LookupResource<Style> ("rewardCalloutFrame")
            };
            countFrame.SetBinding (VisualElement.BackgroundColorProperty, "BgColor");
            countFrame.TranslationY = 1;
            // The badge shows only when the item's multiComplete is true; its label turns a count
            // of 3 into "3x".
            countFrame.SetBinding (VisualElement.IsVisibleProperty, "multiComplete");

            var countLabel = new Label {
                Style = LookupResource<Style> ("SectionBodyText"),
                FontSize = LookupResource<double> ("FontSizeS")
            };
            countLabel.SetBinding (Label.TextProperty, "count", stringFormat: "{0}x");
            countFrame.Content = countLabel;
            rowLayout.Children.Add (countFrame);

            var nameLabel = new Label {
                Style = LookupResource<Style> ("SectionBodyText"),
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding (Label.TextProperty, "itemName");
            nameLabel.SetBinding (Label.TextColorProperty, "TextColor");
            nameLabel.FontSize = LookupResource<double> ("FontSizeL");
            rowLayout.Children.Add (nameLabel);

            var arrowLabel = new Label {
                Style = LookupResource<Style> ("CellActionArrow"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            arrowLabel.SetBinding (Label.TextColorProperty, "TextColor");
            // This binds to the page's challenge, not the item, so every row's arrow shows or
            // hides together.
            arrowLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.Challenge.complete", source: this));
            rowLayout.Children.Add (arrowLabel);

            itemLayout.Children.Add (rowLayout);

            var underline = new BoxView {
                Style = LookupResource<Style> ("SectionHeaderUnderline"),
                Color = LookupResource<Color> ("BgOverlay2")
            };
            itemLayout.Children.Add (underline);

            return itemLayout;
        }

        private T LookupResource<T> (string key)
        {
            // When both dictionaries hold the key, the page's value wins; the cast fails if the
            // stored value isn't exactly of type T.
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return (T)value;
            // A key missing from both dictionaries makes this indexer throw rather than return a
            // default.
            return (T)Application.Current.Resources[key];
        }
    }
}
