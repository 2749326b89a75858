/*
 * Drives the patch notes page: one note is shown in full, and a list of earlier versions can be
 * opened to pick another. ShowListCommand opens the list. SetNoteCommand briefly highlights the
 * tapped note, makes it active, sets the toggle caption from the selected entry and closes the
 * list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using ValsaNo.Models;
using ValsaNo.Models.PatchNotes;
using ValsaNo.Views;
using ValsaNo.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace ValsaNo.ViewModels
{
    public class PatchNotesViewModel : BaseViewModel
    {
        public PatchNote activeNote;
        /// <summary>
        /// Shares the static history list and does not copy it; the first entry is the one shown by
        /// default and gets the "Older Versions" caption.
        /// </summary>
        public List<PatchNote> patchHistory = PatchNoteList.updateHistory;
        public PatchNote ActiveNote { get { return activeNote; } set { SetProperty(ref activeNote, value); } }
        public List<PatchNote> PatchHistory { get => patchHistory; }
        public bool showList = false;
        public bool ShowList { get { return showList; } set { SetProperty(ref showList, value); } }
        public string toggleListText = "Older Versions";
        public string ToggleListText { get { return toggleListText; } set { SetProperty(ref toggleListText, value); } }
        public Command ShowListCommand { get; set; }
        public Command SetNoteCommand { get; set; }


        public PatchNotesViewModel()
        {
            // Null when the history is empty, so the page starts with no note shown.
            ActiveNote = PatchHistory.FirstOrDefault();

            ShowListCommand = new Command(() =>
            {
                ToggleListText = "Back";
                ShowList = true;
            });


           SetNoteCommand = new Command<object>(async selectedNote =>
            {
                PatchNote noteSelected = selectedNote as PatchNote;
                // Highlighted for 100 ms so the tap is visible before the list closes.
                if (noteSelected != null)
                    noteSelected.IsSelected = true;
                await Task.Delay(100);

                // Choosing the note already shown skips the assignment but still closes the list
                // and resets the caption.
                if (noteSelected != null && noteSelected != ActiveNote)
                {
                    ActiveNote = noteSelected;
                }
                else if (noteSelected == null)
                {
                    // A null or non-PatchNote parameter shows a popup and leaves the list open.
                    await DisplayPopup("Notes for that version are currently unavailable");
                    return;
                }
                ToggleListText = noteSelected == PatchHistory.FirstOrDefault() ? "Older Versions" : "Other Versions";
                ShowList = false;
                noteSelected.IsSelected = false;
            });

        }
    }
}
