/*
 * Shows a caller-supplied list under a given title. Since the data arrives complete in the
 * constructor, it is marked ready at once.
 */
using System.Collections.Generic;
using ValsaNo.Models;

namespace ValsaNo.ViewModels
{
    public class GenericListViewModel : BaseViewModel
    {
        private IEnumerable<GenericListItem> displayCollection;

        public IEnumerable<GenericListItem> DisplayCollection
        {
            get { return displayCollection; }
            // SetProperty notifies bindings when the whole list is replaced.
            set { SetProperty(ref displayCollection, value); } 
        }

        public GenericListViewModel(string pageTitle, IEnumerable<GenericListItem> list)
        {
            DisplayCollection = list;
            Title = pageTitle;
            IsBusy = false;
            IsInitialized = true;
        }
    }
}
