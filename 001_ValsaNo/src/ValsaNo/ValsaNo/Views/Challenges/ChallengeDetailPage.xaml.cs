using System;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.ViewModels.Base;
using ValsaNo.Views.ChallengeItems;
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
                await ItemSelected(ci);
            });

            if ((double)Application.Current.Resources["Scale"] == 1)
                challengeTitle.FontSize = 36;

            this.BindingContext = viewModel;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0)
            {
                progressCircle.HeightRequest = width / 3;
                topGrid.HeightRequest = width / 3 > challengeTitle.Height ? width / 3 : challengeTitle.Height + 5;
                checkScrollHeight();
            }
        }

        private async void checkScrollHeight()
        {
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
                var t = (100 - e.ScrollY) / 100;
                scrollIndicator.Opacity = t < 0 ? 0 : t > 1 ? 1 : t;
            }
            else
                scrollIndicator.Opacity = 0;
        }

        async Task ItemSelected(ChallengeItem item) 
        {
            if ((viewModel.DataState.IsDisconnected) && (item.ItemType.IsConnectedItem()))
            {
                MessagingCenter.Send(this, Constants.OfflineFunctionMessage);
            }
            else
            {
                switch (item.ItemType)
                {
                    case ChallengeItemType.Survey:
                        OpenModalPage(new ChallengeSurveyPage(viewModel.Challenge, item.ItemId), "SurveyPage");
                        break;
                    case ChallengeItemType.TreasureHunt:
                        ChallengeTreaureHuntItem game = new ChallengeTreaureHuntItem(viewModel.Challenge, item);
                        await game.DecodeGame();
                        OpenModalPage(new TreasuerHuntPage(game), "TreasureHunt");
                        break;
                    case ChallengeItemType.ScavengerHunt:
                        ChallengeItem gameItem = await item.DecodeScavengerHuntAsync();
                        OpenModalPage(new ScavengerHuntPage(viewModel.Challenge, gameItem), "ScavengerHunt");
                        break;
                    case ChallengeItemType.URL:
                        OpenModalPage(new WebBrowserPage(item.Url, item.Title), "WebBrowserPage");
                        break;
                    default:
                        bool result = await DisplayAlert("Attempt Challenge Again?", $"You have already attempted to complete this challenge. Would you like to attempt it again?", "Yes", "No");
                        if (result && viewModel.DataState.IsConnected)
                        {
                            ChallengeSurveyPage newView = new ChallengeSurveyPage(viewModel.Challenge, item.ItemId);
                            OpenModalPage(newView, "SurveyPage");
                        }
                        break;
                }
            }
        }
    }
}
