/*
 * Collects a tasting note for one beer on a page meant to be shown modally, passes the editor text
 * to its view model to save, and closes on success or cancel.
 */
using System;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Beers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TastingNotesPage : ZENVARIXContentPage
    {
        private TastingNotesViewModel viewModel;

        public TastingNotesPage(Beer beer)
        {
            InitializeComponent();

            // The field and the BindingContext share one view model, so the save handler works on
            // the same instance the bindings show.
            BindingContext = viewModel = new TastingNotesViewModel(beer);
        }

        async void cancel_Clicked(object sender, EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        async void saveNote_Clicked(object sender, EventArgs e)
        {
            // On a false result the return keeps the page open, so the typed note stays in the
            // editor for another try.
            if (!await viewModel.saveNote(noteEditor.Text))
            {
                await DisplayPopup("We are unable to save the tasting note at this time, please try again later.", "Ok");
                return;
            }
            
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
