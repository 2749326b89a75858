using Xamarin.Forms;

namespace ValsaNo.Views.Shared.Modals
{
    public partial class PatchNotesPage
    {
        private DataTemplate CreatePatchNoteTemplate()
        {
            return new DataTemplate(() =>
            {
                var noteFrame = new Frame
                {
                    Style = (Style)GetResource("BorderedFrame"),
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = (Thickness)GetResource("Spacing1x"),
                    Margin = (Thickness)GetResource("Spacing1x"),
                    HeightRequest = (double)GetResource("ActionArrowXL")
                };
                noteFrame.SetBinding(Frame.BorderColorProperty, "TextColor");

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SetNoteCommand", source: PatchNotesPopup));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                noteFrame.GestureRecognizers.Add(tapGesture);

                var content = new StackLayout
                {
                    Style = (Style)GetResource("BorderedFrameContent")
                };

                var versionLabel = new Label
                {
                    Style = (Style)GetResource("BorderedFrameText"),
                    FontSize = (double)GetResource("FontSizeXL"),
                    VerticalOptions = LayoutOptions.Center
                };
                versionLabel.SetBinding(Label.TextProperty, "version");
                versionLabel.SetBinding(Label.TextColorProperty, "TextColor");

                content.Children.Add(versionLabel);
                noteFrame.Content = content;

                return new ViewCell { View = noteFrame };
            });
        }

        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
