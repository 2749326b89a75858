/*
 * Builds the data template for a beer section header: a tappable stack holding a styled title
 * bound to "beerName", with an underline below it. Styles, fonts and sizes come from FindResource,
 * which checks the page's resources before the application's.
 */
using ValsaNo.ViewModels;
using Xamarin.Forms;

namespace ValsaNo.Views.Loyalty
{
	public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
	{
		private DataTemplate CreateBeerSectionHeaderTemplate()
		{
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					Spacing = 0d
				};

				var tap = new TapGestureRecognizer();
				// Each header built from this template subscribes the same handler, so a tap on
				// any section header runs viewUniqueBeers_Tapped.
				tap.Tapped += viewUniqueBeers_Tapped;
				container.GestureRecognizers.Add(tap);

				var header = new StackLayout
				{
					Style = FindResource<Style>("SectionHeader"),
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness(FindResource<double>("Spacing0_5x"))
				};

				var title = new Label
				{
					Style = FindResource<Style>("SectionHeaderTitle"),
					FontFamily = FindResource<string>("RobotoMedium"),
					FontSize = FindResource<double>("FontSizeBody")
				};
				title.SetBinding(Label.TextProperty, "beerName");
				header.Children.Add(title);
				container.Children.Add(header);

				var underline = new BoxView
				{
					Style = FindResource<Style>("SectionHeaderUnderline")
				};
				// A dynamic resource keeps the color linked to "BgOverlay2", so replacing that
				// resource at runtime recolors the existing underlines.
				underline.SetDynamicResource(BoxView.ColorProperty, "BgOverlay2");
				container.Children.Add(underline);

				return container;
			});
		}

		private T FindResource<T>(string key)
		{
			// Page resources override application ones with the same key; the cast throws if the
			// stored value isn't a T.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
