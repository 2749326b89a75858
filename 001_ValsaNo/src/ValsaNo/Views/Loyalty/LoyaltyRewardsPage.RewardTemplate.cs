/*
 * Builds, in code, the cell template for the loyalty rewards list: an icon area on the left and a
 * column of text and progress on the right, all bound to properties of each reward item. The
 * boolean isUpcoming switches between two layouts. When it is true, the cell shows progressMax
 * over the image, a progress bar and a progress row. When it is false, it shows a smaller, shifted
 * description and an expiration date. Sizes, styles and the "inverse" converter are read and cast
 * from the page's Resources, so a missing key or a value of another type fails when a cell is
 * built.
 */
using Xamarin.Forms;

using ValsaNo.ViewModels;

namespace ValsaNo.Views.Loyalty
{
    public partial class LoyaltyRewardsPage : ZENVARIXLoyaltyContentPage<LoyaltyRewardsViewModel>
    {
        /// <summary>
        /// The factory lambda runs once for every cell the list creates, so each cell gets its own
        /// views, and the static resource values are read at that moment.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var mainaStack = new StackLayout() { Orientation = StackOrientation.Horizontal, Margin = ((Thickness)this.Resources["rewardMargin"]), Spacing = 0 };
                // A dynamic resource keeps the background in step with later changes to
                // "BgOverlay1", unlike the one-time Resources lookups used for sizes.
                mainaStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "BgOverlay1");

                // The fixed width and height, together with clipping, keep a large image from
                // spilling past this area.
                var innerGrid = new Grid() { WidthRequest = ((double)this.Resources["Image1x"]), HeightRequest = ((double)this.Resources["Icon2x"]), IsClippedToBounds = true };

                var image = new Image() { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                // The image and labelIcon both sit in row 0, column 0, so the label is drawn on
                // top of the image.
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                image.SetBinding(Image.SourceProperty, new Binding("imageUrl"));
                innerGrid.Children.Add(image);

                var labelIcon = new Label()
                {
                    FontSize = ((double)this.Resources["FontSizeXL"]),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(labelIcon, 0);
                Grid.SetColumn(labelIcon, 0);
                labelIcon.SetBinding(Label.TextProperty, new Binding("progressMax"));
                labelIcon.SetDynamicResource(Label.FontFamilyProperty, "Antonio");
                labelIcon.SetDynamicResource(Label.TextColorProperty, "ZENVARIXTan");
                // The overlaid number appears only for upcoming rewards, and is hidden otherwise.
                labelIcon.SetBinding(Label.IsVisibleProperty, new Binding("isUpcoming"));
                innerGrid.Children.Add(labelIcon);

                mainaStack.Children.Add(innerGrid);

                // The double resource converts implicitly to a Thickness with the same value on
                // all four sides.
                var innerFrameStack = new StackLayout() { Margin = ((double)this.Resources["Spacing0_5x"]), Orientation = StackOrientation.Vertical, Spacing = (double)this.Resources["Spacing0x"], HorizontalOptions = LayoutOptions.FillAndExpand };

                var labelInnerFrameDesc = new Label() { Style = ((Style)this.Resources["SectionHeaderTitle"]) };
                labelInnerFrameDesc.SetBinding(Label.TextProperty, new Binding("rewardName"));
                innerFrameStack.Children.Add(labelInnerFrameDesc);

                // This label and the next both show descriptionShort but have opposite visibility,
                // so exactly one of them appears. This one, at normal size, is shown when
                // isUpcoming is true.
                var labelInnerFrameDescNotClaimedNotUpcoming = new Label() { Style = ((Style)this.Resources["SectionHeaderSubTitle"]), HorizontalOptions = LayoutOptions.Start };
                labelInnerFrameDescNotClaimedNotUpcoming.SetBinding(Label.TextProperty, new Binding("descriptionShort"));
                labelInnerFrameDescNotClaimedNotUpcoming.SetBinding(Label.IsVisibleProperty, new Binding("isUpcoming"));
                innerFrameStack.Children.Add(labelInnerFrameDescNotClaimedNotUpcoming);

                var labelInnerFrameValuesNotClaimedUpcoming = new Label() { Style = ((Style)this.Resources["SectionHeaderSubTitle"]),  HorizontalOptions = LayoutOptions.Start, FontSize = (double)this.Resources["FontSizeM"], TranslationY = (double)this.Resources["Spacing-0_5x"] };
                labelInnerFrameValuesNotClaimedUpcoming.SetBinding(Label.TextProperty, new Binding("descriptionShort"));
                // The "inverse" converter flips isUpcoming, so this smaller label, nudged up by
                // Spacing-0_5x, appears only when isUpcoming is false.
                labelInnerFrameValuesNotClaimedUpcoming.SetBinding(Label.IsVisibleProperty, new Binding("isUpcoming", converter: ((IValueConverter)this.Resources["inverse"])));
                innerFrameStack.Children.Add(labelInnerFrameValuesNotClaimedUpcoming);

                // ProgressBar works on a fraction from 0 to 1, so progressFraction is bound here
                // rather than progress.
                var progressbar = new ProgressBar() { HorizontalOptions = LayoutOptions.FillAndExpand };
                progressbar.SetBinding(ProgressBar.ProgressProperty, new Binding("progressFraction"));
                progressbar.SetBinding(ProgressBar.IsVisibleProperty, new Binding("isUpcoming"));
                innerFrameStack.Children.Add(progressbar);

                // Four labels form one row, for example progress 3 and progressMax 10 read as "3 /
                // 10" followed by the uom text. The whole row follows isUpcoming.
                var progressLabelsStack = new StackLayout() {  HorizontalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal };
                progressLabelsStack.SetBinding(StackLayout.IsVisibleProperty, new Binding("isUpcoming"));
                var labelProgress = new Label() { Style = ((Style)this.Resources["SectionHeaderTitle"]),  HorizontalOptions = LayoutOptions.Start };
                var labelSlash = new Label() { Style = ((Style)this.Resources["SectionHeaderTitle"]),  HorizontalOptions = LayoutOptions.Start, Text = "/" };
                var labelProgressMax = new Label() { Style = ((Style)this.Resources["SectionHeaderTitle"]),  HorizontalOptions = LayoutOptions.Start };
                var labelUom = new Label() { Style = ((Style)this.Resources["SectionHeaderTitle"]),  HorizontalOptions = LayoutOptions.Start };
                labelProgress.SetBinding(Label.TextProperty, new Binding("progress"));
                labelProgressMax.SetBinding(Label.TextProperty, new Binding("progressMax"));
                labelUom.SetBinding(Label.TextProperty, new Binding("uom"));
                progressLabelsStack.Children.Add(labelProgress);
                progressLabelsStack.Children.Add(labelSlash);
                progressLabelsStack.Children.Add(labelProgressMax);
                progressLabelsStack.Children.Add(labelUom);
                innerFrameStack.Children.Add(progressLabelsStack);

                var progressLabelsStackHolder = new StackLayout() { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand, Orientation = StackOrientation.Horizontal };
                var labelInnerFrameValuesClaimedNotUpcomingExpiration = new Label() { Style = ((Style)this.Resources["SectionHeaderSubTitle"]), HorizontalOptions = LayoutOptions.Start, FontSize = (double)this.Resources["FontSizeS"], TranslationY = (double)this.Resources["Spacing-1x"], TranslationX = (double)this.Resources["Spacing1x"] };
                // The format gives an abbreviated month, the day without a leading zero and a
                // four-digit year after the word "Expires".
                labelInnerFrameValuesClaimedNotUpcomingExpiration.SetBinding(Label.TextProperty, new Binding("expiration", stringFormat: "Expires {0:MMM d, yyyy}"));

                // The holder, and so the expiration date, is shown only when isUpcoming is false,
                // the reverse of the progress row above.
                progressLabelsStackHolder.SetBinding(StackLayout.IsVisibleProperty, new Binding("isUpcoming", converter: ((IValueConverter)this.Resources["inverse"])));
                progressLabelsStackHolder.Children.Add(labelInnerFrameValuesClaimedNotUpcomingExpiration);
                innerFrameStack.Children.Add(progressLabelsStackHolder);

                mainaStack.Children.Add(innerFrameStack);
                // The horizontal stack becomes the cell's content, and the list binds each cell to
                // its reward item.
                cell.View = mainaStack;
                return cell;
            });
        }
    }
}
