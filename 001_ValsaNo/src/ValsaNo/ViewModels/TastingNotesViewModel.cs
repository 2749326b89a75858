/*
 * Loads and saves a loyalty member's tasting note for one beer. The constructor starts the load
 * without awaiting it and marks the view busy, and IsBusy clears only after a successful load.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using ValsaNo.Models;

namespace ValsaNo.ViewModels
{
    public class TastingNotesViewModel : BaseViewModel
    {
        Beer Beer;

        private string header;
        public string Header
        {
            get { return this.header; }
            set { SetProperty(ref this.header, value); }
        }

        private string notes = "";
        public string Notes
        {
            get { return this.notes; }
            set { SetProperty(ref this.notes, value); }
        }

        public TastingNotesViewModel(Beer beer)
        {
            Beer = beer;
            // Needs a non-null beer, since its name and id are read at once.
            Header = $"Notes for {beer.beerName}";
            IsBusy = true;
            getNotes(beer.beerId);
        }

        private async void getNotes(int beerId)
        {
            try
            {
                var tastingNote = await loyaltyService.GetTastingNote(beerId);
                // A missing note shows as empty text.
                Notes = tastingNote?.notes ?? string.Empty;
            }
            catch
            {
                // the note stays hidden, so a save cannot replace the stored note with a blank one
                await DisplayPopup("We are unable to load the tasting note at this time, please try again later.");
                return;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns true on success and false on any exception from the service, with no popup.
        /// </summary>
        public async Task<bool> saveNote(string note) 
        {
            try
            {
                await loyaltyService.PutTastingNote(Beer.beerId, note);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
