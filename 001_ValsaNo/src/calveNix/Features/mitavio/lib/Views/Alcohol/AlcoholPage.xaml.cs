using ValsaNo.Controls;
using ValsaNo.Helpers;
using ValsaNo.Interfaces;
using ValsaNo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using ValsaNo.ViewModels;
using System.Timers;
using Plugin.Calendars.Abstractions;

namespace ValsaNo.Views.Alcohol
{
    public partial class AlcoholPage : ZENVARIXLocationContentPage<AlcoholViewModel, AlcoholItem, AlcoholItem>
    {
        private void ResetScrollView()
        {

            if (viewModel.listEmpty)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    noResultsPane.ScrollToAsync(0, 0, false);
                });
            }
        }
    }
}
