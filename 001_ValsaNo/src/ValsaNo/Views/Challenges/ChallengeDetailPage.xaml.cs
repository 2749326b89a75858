/*
 * Shows one challenge's details: the constructor wraps the challenge in a view model, routes item
 * taps to an async handler and sets the item template. Resizing sizes the header and checks
 * whether to hide the scroll indicator, which fades out as the user scrolls.
 */
using System;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Challenges {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengeDetailPage : ZENVARIXContentPage
    {
        ChallengeDetailViewModel viewModel;

        public ChallengeDetailPage(Challenge challenge)
        {
            InitializeComponent();

            viewModel = new ChallengeDetailViewModel(challenge);
            viewModel.ItemSelected = new Command<ChallengeItem>(async (ci) => {
                await ChallengeItemSelected(ci);
            });

            // The title gets a fixed 36-point font only when the app's "Scale" resource equals 1.
            if ((double)Application.Current.Resources["Scale"] == 1)
                challengeTitle.FontSize = 36;

            BindableLayout.SetItemTemplate(challengeItemList, new DataTemplate(LoadChallengeItemTemplate));
            this.BindingContext = viewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0)
            {
                progressCircle.HeightRequest = width / 3;
                // The header is a third of the width tall, or the title height plus 5 when the
                // title is taller.
                topGrid.HeightRequest = width / 3 > challengeTitle.Height ? width / 3 : challengeTitle.Height + 5;
                checkScrollHeight();
            }
        }

        private async void checkScrollHeight()
        {
            // The delay lets layout measure the scroll content before the heights are compared.
            await Task.Delay(100);
            if (this.Height > challengeScrollArea.Content.Height - 100)
            {
                scrollIndicator.IsVisible = false;
            }
        }

        void OnScrolled(object sender, ScrolledEventArgs e)
        {
            var view = sender as ScrollView;
            if (view.Height + 100 < view.Content.Height)
            {
                // Opacity falls in a straight line as the view scrolls: ScrollY 0 gives 1, 50
                // gives 0.5, and from 100 on it is clamped to 0.
                var t = (100 - e.ScrollY) / 100;
                scrollIndicator.Opacity = t < 0 ? 0 : t > 1 ? 1 : t;
            }
            else
                scrollIndicator.Opacity = 0;
        }
    }
}
