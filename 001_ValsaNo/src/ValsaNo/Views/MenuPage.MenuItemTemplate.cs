/*
 * Builds the row template for the menu list: each row is a cell holding a stack with a styled
 * title label above an underline bar, with title, text colour, background and automation id bound
 * to the row's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views
{
    public partial class MenuPage : ZENVARIXContentPage
    {
        private DataTemplate MenuItemTemplate()
        {
            // The factory runs once per created cell, so every row gets its own label, stack and
            // underline.
            return new DataTemplate(() =>
            {
                Label textLabel = new Label
                {
                    Style = (Style)App.Current.Resources["menuItemStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                textLabel.SetBinding(Label.TextProperty, "Title");
                textLabel.SetBinding(Label.TextColorProperty, "TextColor");

                StackLayout contentView = new StackLayout
                {
                    Margin = (Thickness)App.Current.Resources["menuMargins"],
                    Children = {
                        textLabel,
                    },
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(0),
                    Spacing = 0
                };

                contentView.SetBinding(Element.AutomationIdProperty, "AutomationId");
                contentView.SetBinding(StackLayout.BackgroundColorProperty, "BgColor");

                BoxView underline = new BoxView
                  {
                      Style = (Style)App.Current.Resources["SectionHeaderUnderline"],
                  };

                // A dynamic resource follows later changes to BgOverlay2; the direct lookups above
                // are read only once per cell.
                underline.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");

                // Added after the label, so the underline renders below the title.
                contentView.Children.Add(underline);

                return new ViewCell
                {
                    View = contentView
                };
            });
        }
    }
}
