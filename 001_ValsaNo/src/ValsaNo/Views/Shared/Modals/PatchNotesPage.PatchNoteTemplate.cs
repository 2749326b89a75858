/*
 * Builds the row template for a patch-notes list: each item becomes a ViewCell holding a bordered
 * frame with a version label, coloured by the item's TextColor, and tapping the frame sends that
 * item to a command on the popup's binding context.
 */
using Xamarin.Forms;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class PatchNotesPage
    {
        private DataTemplate CreatePatchNoteTemplate()
        {
            // The factory runs for each cell created, so every row gets its own frame, gesture and
            // label.
            return new DataTemplate(() =>
            {
                var noteFrame = new Frame
                {
                    Style = (Style)FindResource("BorderedFrame"),
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness((double)FindResource("Spacing1x")),
                    Margin = new Thickness((double)FindResource("Spacing1x")),
                    HeightRequest = (double)FindResource("ActionArrowXL")
                };
                noteFrame.SetBinding(Frame.BorderColorProperty, "TextColor");

                var tapGesture = new TapGestureRecognizer();
                // Bound through PatchNotesPopup rather than the row, because the row's binding
                // context is its list item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SetNoteCommand", source: PatchNotesPopup));
                // Path "." passes the whole item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                noteFrame.GestureRecognizers.Add(tapGesture);

                var content = new StackLayout
                {
                    Style = (Style)FindResource("BorderedFrameContent")
                };

                var versionLabel = new Label
                {
                    Style = (Style)FindResource("BorderedFrameText"),
                    FontSize = (double)FindResource("FontSizeXL"),
                    VerticalOptions = LayoutOptions.Center
                };
                versionLabel.SetBinding(Label.TextProperty, "version");
                versionLabel.SetBinding(Label.TextColorProperty, "TextColor");

                content.Children.Add(versionLabel);
                noteFrame.Content = content;

                return new ViewCell { View = noteFrame };
            });
        }
    }
}
