/*
 * Shows the FAQ list bound to a new FAQViewModel and collapses its expanded entries when the page
 * appears with entries, and 100 ms after each run of the view model's update command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.ViewModels;
using ValsaNo.Services;
using MonkeyCache.SQLite;
using ValsaNo.Models;
using FFImageLoading.Forms;

namespace ValsaNo.Views.Support
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQPage : ZENVARIXContentPage
    {
        public FAQViewModel viewModel { get; set; }

        public FAQPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new FAQViewModel();
            // The collapse runs through Device.BeginInvokeOnMainThread because it follows an
            // await.
            viewModel.viewUpdatedCommand = new Command(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(() => listViewFAQ.CollapseAll());
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If viewModel or faqCollection is null, the lifted comparison is false, so nothing
            // collapses.
            if (viewModel?.faqCollection?.Count() > 0)
            {
                listViewFAQ.CollapseAll();
            }
        }

        async void CollapseAllAfterDelay()
        {
            await Task.Delay(100);
            Device.BeginInvokeOnMainThread(() =>
            {
                listViewFAQ.CollapseAll();
            });
        }
    }
}
