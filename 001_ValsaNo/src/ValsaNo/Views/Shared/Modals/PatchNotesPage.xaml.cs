/*
 * Shows patch notes in a popup whose view model switches between a list of versions and a single
 * note, and removes itself through the popup navigation service. Each button handler briefly tints
 * the pressed button with the "Accent" resource, performs its action, then restores "Fg".
 */
using System;
using System.Threading.Tasks;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatchNotesPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Kept so the click handlers act on the same instance that serves as the BindingContext.
        /// </summary>
        readonly PatchNotesViewModel viewModel;

        public PatchNotesPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new PatchNotesViewModel();
        }

        public async Task DismissPopup(bool animated = true)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this, animated);
        }

        async void Versions_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if(button == null)
                return;

            button.BorderColor = (Color)Application.Current.Resources["Accent"];
            button.TextColor = (Color)Application.Current.Resources["Accent"];

            await Task.Delay(100);

            // While the list is showing, executing SetNoteCommand with the current ActiveNote
            // returns to that note's view.
            if(viewModel.ShowList)
            {
                viewModel.SetNoteCommand.Execute(viewModel.ActiveNote);
            }
            else
                viewModel.ShowListCommand.Execute(null);

            button.BorderColor = (Color)Application.Current.Resources["Fg"];
            button.TextColor = (Color)Application.Current.Resources["Fg"];
        }

        async void Dismiss_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;
            if(button == null)
            {
                await DismissPopup(true);
                return;
            }

            button.BorderColor = (Color)Application.Current.Resources["Accent"];
            button.TextColor = (Color)Application.Current.Resources["Accent"];

            // Awaiting both keeps the accent tint for at least 150 ms, even if the removal
            // finishes sooner.
            await Task.WhenAll(DismissPopup(true), Task.Delay(150));

            button.BorderColor = (Color)Application.Current.Resources["Fg"];
            button.TextColor = (Color)Application.Current.Resources["Fg"];
        }

        protected override bool OnBackButtonPressed()
        {
            // A null sender makes the handler dismiss without recoloring; returning true
            // suppresses the default back navigation.
            Dismiss_Clicked(null, null);
            return true;
        }
    }
}
