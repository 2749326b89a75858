/*
 * Shows a modal settings screen that reads saved preferences to set up its controls and writes
 * changes back under the Settings share name. A UI size index (-1, 1, 2 or 3) held in currentSize
 * decides which pair of Selected/Open markers shows the chosen option, and ChangeThemeSize keeps
 * that pair in step with the stored value. Theme changes swap the merged resource dictionary at
 * runtime and announce the new theme through MessagingCenter. Most button handlers first flash the
 * tapped button through highlightButton and then act.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.ViewModels;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ZENVARIXContentPage
    {
        /// <summary>
        /// Read once when the page is built; -1 is the default when nothing is stored, and it is
        /// also the index of the auto option.
        /// </summary>
        private int currentSize = Preferences.Get(PreferenceKeySettings.UISize.ToString(), -1, PreferenceKeyShareName.Settings.ToString());

        public SettingsPage()
        {
            this.InitializeComponent();

            // At most one branch runs, so only one size option starts out marked; a stored value
            // outside -1 to 3 leaves every marker as the XAML set it.
            if (currentSize == -1)
            {
                autoSelected.IsVisible = true;
                autoOpen.IsVisible = false;
            }
            else if (currentSize == 1)
            {
                smallSelected.IsVisible = true;
                smallOpen.IsVisible = false;
            }
            else if (currentSize == 2)
            {
                medSelected.IsVisible = true;
                medOpen.IsVisible = false;
            }
            else if (currentSize == 3)
            {
                largeSelected.IsVisible = true;
                largeOpen.IsVisible = false;
            }

            // When nothing has been saved yet, shake detection defaults to on and the light theme
            // to off.
            this.shakeSwitch.IsToggled = Preferences.Get(PreferenceKeySettings.ShakeGesture.ToString(), true,
                PreferenceKeyShareName.Settings.ToString());
            this.themeSwitch.IsToggled = Preferences.Get(PreferenceKeySettings.LightTheme.ToString(), false,
                PreferenceKeyShareName.Settings.ToString());

            buildString.Text = "Brightside Taproom Mobile (" + Device.RuntimePlatform + ") v" + VersionTracking.CurrentVersion + ":" + VersionTracking.CurrentBuild;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This is checked on every appearance rather than once in the constructor, so the
            // loyalty section follows the login state after returning from a page pushed on top,
            // such as the profile page.
            this.loyaltySettingsSection.IsVisible = UserAuthority.Current.IsLoggedIn;

            // The footer spacer is made visible only when running on iOS.
            if (Device.RuntimePlatform == "iOS")
            {
                iPhoneXfooterOffset.IsVisible = true;
            }
        }

        protected async void buttonClose_Clicked(object sender, EventArgs e)
        {
            // The pop runs only when the modal stack holds at least one page.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        public void ToggleShake(object sender, ToggledEventArgs e)
        {
            // The switch's new state is passed straight to the shake detector.
            Sensors.ShakeDetector.ToggleSensor(e.Value, true);
        }

        public void ToggleTheme(object sender, ToggledEventArgs e)
        {
            // The first merged dictionary that is either theme is removed before the new one is
            // added, so the two themes don't stack up.
            Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Remove(Xamarin.Forms.Application.Current.Resources.MergedDictionaries.FirstOrDefault(md => (md is Themes.ZENVARIXDark) || (md is Themes.ZENVARIXLight)));
            Preferences.Set(PreferenceKeySettings.LightTheme.ToString(), e.Value, PreferenceKeyShareName.Settings.ToString());

            if (e.Value) { //light
                Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new ValsaNo.Themes.ZENVARIXLight());
            }
            else { //dark
                Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new ValsaNo.Themes.ZENVARIXDark());
            }
            // Listeners subscribed to "AppThemeChanged" on the Application receive the chosen
            // theme value; unlike a size change, no restart is asked for here.
            MessagingCenter.Send(Xamarin.Forms.Application.Current, "AppThemeChanged", (e.Value ? ValsaNo.Themes.ZENVARIXThemes.Light : ValsaNo.Themes.ZENVARIXThemes.Dark));

            return;
        }

        /// <summary>
        /// Each tap handler maps its option to a size index: auto -1, small 1, medium 2, large 3.
        /// </summary>
        public async void sizeATapped(object sender, EventArgs e) {
            await ChangeThemeSize(-1);
        }
        public async void sizeSTapped(object sender, EventArgs e) {
            await ChangeThemeSize(1);
        }
        public async void sizeMTapped(object sender, EventArgs e) {
            await ChangeThemeSize(2);
        }
        public async void sizeLTapped(object sender, EventArgs e) {
            await ChangeThemeSize(3);
        }
        private async Task ChangeThemeSize(int sizeIndex) {
            // Tapping the size that is already selected returns here, so nothing is saved and no
            // popup appears.
            if (sizeIndex == currentSize) return;

            Preferences.Set(PreferenceKeySettings.UISize.ToString(), sizeIndex, PreferenceKeyShareName.Settings.ToString());

            //deselect currently selected size
            if (currentSize == -1) {
                autoSelected.IsVisible = false;
                autoOpen.IsVisible = true;
            }
            else if (currentSize == 1) {
                smallSelected.IsVisible = false;
                smallOpen.IsVisible = true;
            }
            else if (currentSize == 2) {
                medSelected.IsVisible = false;
                medOpen.IsVisible = true;
            }
            else if (currentSize == 3) {
                largeSelected.IsVisible = false;
                largeOpen.IsVisible = true;
            }

            // The field is updated between the two steps so later taps compare against the new
            // index; for example, going from 2 to 3 reopens the medium marker and then selects the
            // large one.
            currentSize = sizeIndex;

            //select the new size
            if (sizeIndex == -1) {
                autoSelected.IsVisible = true;
                autoOpen.IsVisible = false;
            }
            else if (sizeIndex == 1) {
                smallSelected.IsVisible = true;
                smallOpen.IsVisible = false;
            }
            else if (sizeIndex == 2) {
                medSelected.IsVisible = true;
                medOpen.IsVisible = false;
            }
            else if (sizeIndex == 3) {
                largeSelected.IsVisible = true;
                largeOpen.IsVisible = false;
            }

            await DisplayPopup(PopupType.Message, "The App must be restarted before the changes will take effect.", "GOT IT!");

            return;
        }

        protected async void buttonSignOut_Clicked(object sender, EventArgs e)
        {
            await highlightButton(sender as Button);

            // The button is disabled straight away so a second tap can't start another sign-out
            // while the popup is showing.
            UserAuthority.Current.LogoutAsync();
            buttonSignOut.IsEnabled = false;

            await DisplayPopup("You've been logged out of your loyalty account", 500);
            // The wait of 550 is a little longer than the 500 passed to the popup before the page
            // closes.
            await Task.Delay(550);

            // The close handler is reused to dismiss this modal; it does not read its sender or
            // event arguments.
            buttonClose_Clicked(null, null);
        }

        protected void buttonProfile_Clicked(object sender, EventArgs e)
        {
            // The tapped button is passed in the highlightable model for the profile page.
            PresentPage(new ProfilePage(false), true, new Models.HighlightableElementModel { buttons = new System.Collections.Generic.List<Button>() { sender as Button } });
        }

        protected async void buttonPatchNotes_Clicked(object sender, EventArgs e)
        {
            await highlightButton(sender as Button);

            // Patch notes and legal pages go onto the popup navigation stack, not onto
            // Navigation.ModalStack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PatchNotesPage());
        }

        protected async void buttonLegal_Clicked(object sender, EventArgs e)
        {
            await highlightButton(sender as Button);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LegalModalPage());
        }
        private async Task highlightButton(Button button)
        {
            if (button == null) return;
            // The colours are looked up at call time, so they follow whichever theme dictionary is
            // merged at that moment; the flash lasts 100 ms before the button returns to the Fg
            // colour.
            button.TextColor = (Color)Application.Current.Resources["Accent"];
            button.BorderColor = (Color)Application.Current.Resources["Accent"];
            await Task.Delay(100);
            button.TextColor = (Color)Application.Current.Resources["Fg"];
            button.BorderColor = (Color)Application.Current.Resources["Fg"];
        }

    }
}
