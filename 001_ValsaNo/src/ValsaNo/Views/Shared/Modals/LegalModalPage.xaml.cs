/*
 * Shows a popup page bound to a new LegalModalViewModel and closes it from either its button or
 * the hardware back button, briefly showing the button in the accent colour while the popup is
 * removed.
 */
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaNo.Converters;
using Rg.Plugins.Popup.Animations;

using Color = Xamarin.Forms.Color;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalModalPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LegalModalPage()
		{
			InitializeComponent();
			BindingContext = new LegalModalViewModel();
		}

		public async Task DismissPopup(bool animated = true) =>
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this, animated);

		async void Dismiss_Clicked(object sender, System.EventArgs e)
		{
			if (!(sender is Button Dismiss))
			{
				await DismissPopup();
				return;
			}

			Dismiss.BorderColor = (Color)Application.Current.Resources["Accent"];
			Dismiss.TextColor = (Color)Application.Current.Resources["Accent"];
			// The 150 ms delay keeps the accent colours visible at least that long, even when the
			// removal finishes sooner.
			await Task.WhenAll(DismissPopup(), Task.Delay(150));
			Dismiss.BorderColor = (Color)Application.Current.Resources["Fg"];
			Dismiss.TextColor = (Color)Application.Current.Resources["Fg"];
		}

		protected override bool OnBackButtonPressed()
		{
			// A null sender skips the colour change and only closes the popup.
			Dismiss_Clicked(null, null);
			// Returning true blocks the default back navigation.
			return true;
		}
	}
}
