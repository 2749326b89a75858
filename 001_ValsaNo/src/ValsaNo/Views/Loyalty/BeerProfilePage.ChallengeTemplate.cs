using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Loyalty
{
	public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
	{
		DataTemplate LoadChallengeTemplate()
		{
			return new DataTemplate(() =>
			{
				var mainStack = new StackLayout { Spacing = 0 };
				mainStack.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BgColor"));

				var listViewSource = new Binding
				{
					Source = BeerProfile,
					Path = "BindingContext.ViewChallengeCommand"
				};

				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, listViewSource);
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				mainStack.GestureRecognizers.Add(tapGestureRecognizer);

				var headerRowStackLayout = new StackLayout { Style = (Style)App.Current.Resources["SectionHeader"], Padding = new Thickness((double)App.Current.Resources["Spacing0_5x"]) };
				var beerName = new Label() { Style = (Style)App.Current.Resources["SectionHeaderTitle"], FontFamily = (string)App.Current.Resources["RobotoMedium"], FontSize = (double)App.Current.Resources["FontSizeBody"] };
				beerName.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
				beerName.SetBinding(Label.TextProperty, new Binding("challengeName"));
				headerRowStackLayout.Children.Add(beerName);

				var subTitle1Label = new Label() { Style = (Style)App.Current.Resources["SectionHeaderSubTitle"], Margin = (Thickness)App.Current.Resources["profileMargin7"] };
				subTitle1Label.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
				subTitle1Label.SetBinding(Label.TextProperty, new Binding("state"));
				headerRowStackLayout.Children.Add(subTitle1Label);

				mainStack.Children.Add(headerRowStackLayout);

				var beerSeparator = new BoxView { Style = (Style)App.Current.Resources["SectionHeaderUnderline"] };
				beerSeparator.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");
				mainStack.Children.Add(beerSeparator);

				return mainStack;
			});
		}
	}
}
