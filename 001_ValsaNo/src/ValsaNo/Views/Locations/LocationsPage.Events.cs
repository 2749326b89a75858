/*
 * Handles the locations page's events. A map info-window click resolves the pin's tagged element,
 * then either opens its detail page in browser mode or runs the select command, and in picker mode
 * dismissal runs afterwards.
 */
using System;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace ValsaNo.Views.Locations
{
    public partial class LocationsPage : ZENVARIXContentPage
    {
        private void BrowseLocationsPage_BeforeAppearing()
        {
            dismissAsModal();
        }

        private void viewModel_PropertyChanged()
        {
            if (viewModel.listEmpty)
            {
                // The scroll is posted to the main thread, where UI calls must run.
                Device.BeginInvokeOnMainThread(() =>
                {
                    noResultsPane.ScrollToAsync(0, 0, false);
                });
            }
        }
       

        private async void Map_InfoWindowClicked(object sender, InfoWindowClickedEventArgs args)
        {
           

            try
            {
                try
                {
                    // Tag must hold a boxed int; any other value throws and is absorbed by the
                    // empty catch below.
                    var tagId = (int)args.Pin.Tag;

                    var storeMap = viewModel.GetElementById(tagId);

                    if (storeMap == null)
                    {
                        return;
                    }
                    if (pageMode == LocationsPageMode.Browser)
                    {
                        await Navigation.PushAsync(new LocationDetailPage(new LocationDetailViewModel(storeMap)));
                    }
                    else if (storeMap.storeId > 0)
                    {
                        // Only elements with a positive storeId are selected.
                        viewModel.SelectStoreCommand?.Execute(storeMap);
                        
                    }
                }
                catch
                {
                }
            }
            finally
            {
                // Because this is in finally, picker mode dismisses even after the null-element
                // return or a caught exception.
                if (pageMode == LocationsPageMode.Picker)
                    dismissAsModal();
            }
        }
    }
}
