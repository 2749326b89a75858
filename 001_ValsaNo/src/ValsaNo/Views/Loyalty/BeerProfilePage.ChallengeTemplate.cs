/*
 * Builds the item template for challenge rows: each row is a tappable stack holding a header (name
 * and state labels) and an underline, with texts and colors bound to the row's item. A tap sends
 * the item to a command found on BeerProfile's BindingContext, not on the item.
 */
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Loyalty
{
	public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
	{
		DataTemplate LoadChallengeTemplate()
		{
			// The factory runs once per created row, so each row gets its own views and gesture
			// recognizer.
			return new DataTemplate(() =>
			{
				var mainStack = new StackLayout { Spacing = 0 };
				mainStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));

				// A row's BindingContext is its item, so an explicit Source is needed to reach the
				// command on BeerProfile's BindingContext.
				var viewChallengeBinding = new Binding
				{
					Source = BeerProfile,
					Path = "BindingContext.ViewChallengeCommand"
				};

				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, viewChallengeBinding);
				// The path "." passes the row's item itself as the command parameter.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				mainStack.GestureRecognizers.Add(tapGestureRecognizer);

				var headerRowStackLayout = new StackLayout { Style = (Style)App.Current.Resources["SectionHeader"], Padding = new Thickness((double)App.Current.Resources["Spacing0_5x"]) };
				var challengeNameLabel = new Label() { Style = (Style)App.Current.Resources["SectionHeaderTitle"], FontFamily = (string)App.Current.Resources["RobotoMedium"], FontSize = (double)App.Current.Resources["FontSizeBody"] };
				challengeNameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
				challengeNameLabel.SetBinding(Label.TextProperty, new Binding("challengeName"));
				headerRowStackLayout.Children.Add(challengeNameLabel);

				var stateLabel = new Label() { Style = (Style)App.Current.Resources["SectionHeaderSubTitle"], Margin = (Thickness)App.Current.Resources["profileMargin7"] };
				stateLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
				stateLabel.SetBinding(Label.TextProperty, new Binding("state"));
				headerRowStackLayout.Children.Add(stateLabel);

				mainStack.Children.Add(headerRowStackLayout);

				var separator = new BoxView { Style = (Style)App.Current.Resources["SectionHeaderUnderline"] };
				// A dynamic resource updates the separator if BgOverlay2 is replaced at runtime,
				// unlike the one-time Resources lookups above.
				separator.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");
				mainStack.Children.Add(separator);

				return mainStack;
			});
		}
	}
}
