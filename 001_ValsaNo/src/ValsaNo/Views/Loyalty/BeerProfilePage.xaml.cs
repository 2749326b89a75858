/*
 * Code-behind for the beer profile page. The constructor installs item templates for the
 * leaderboard carousel, its dots, challenges, beers and styles. It then builds the view model and
 * hands it commands that call back into this page's handlers. Tap handlers ask the view model for
 * data and open sub-pages through PresentPage, passing a HighlightableElementModel that names the
 * tapped elements. The leaderboard carousel is paged by a pan gesture that follows the finger and
 * snaps to an index on release. Scrolling the profile fades in a divider line.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValsaNo.ViewModels;
using ValsaNo.Models;
using ValsaNo.Models.BeerFilterDefinitions;
using ValsaNo.Models.BeerMetadata;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BeerProfilePage : ZENVARIXLoyaltyContentPage<BeerProfileViewModel>
	{
		/// <summary>
		/// Holds the same instance assigned to BindingContext in the constructor, so handlers can
		/// use either this or ViewModel.
		/// </summary>
		private BeerProfileViewModel viewModel { get; set; }

		public BeerProfilePage()
		{
			InitializeComponent();
			LoadDataTemplate();
			// The leaderboard templates receive this page through parentValues so their items can
			// reach back to it.
			Resources["leaderboardItem"] = new DataTemplate(() => new LeaderboardItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
			BindableLayout.SetItemTemplate(leaderboardCarousel, new DataTemplate(() => new LeaderboardTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
			BindableLayout.SetItemTemplate(leaderboardDots, CreateDotTemplate());
			BindableLayout.SetItemTemplate(listViewChallenges, LoadChallengeTemplate());
			BindableLayout.SetItemTemplate(listViewBeers, CreateBeerSectionHeaderTemplate());
			BindableLayout.SetItemTemplate(listViewStyles, new DataTemplate(LoadStyleTemplate));

			// Templates are set before the view model exists, and the commands are assigned right
			// after, so they call handlers on this page.
			BindingContext = viewModel = new BeerProfileViewModel(MainLayout);
			ViewModel.ViewStyleCommand = new Command<StyleString>(style => listViewStyles_onItemSelected(style));
			ViewModel.ViewChallengeCommand = new Command<LoyaltyChallenge>(challenge => viewChallenge_Tapped(challenge));
			// Scrolls to the top and resets the carousel by sending a Canceled pan. With no prior
			// drag the adjustment is zero, so it simply snaps back to currentLeaderboard.
			ViewModel.viewUpdatedCommand = new Command(() =>
			{
				Device.BeginInvokeOnMainThread(() => 
				{
					profileScrollArea.ScrollToAsync(0, 0, false);
					panLeaderboard(null, new PanUpdatedEventArgs(GestureStatus.Canceled, 0));
				});
			});
			ViewModel.ResetLeaderboardsCommand = new Command(() => 
			{
				Device.BeginInvokeOnMainThread(() => panLeaderboard(null, new PanUpdatedEventArgs(GestureStatus.Canceled, 0)));
			});

			loyaltyDependentItem = "your beer profile";
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The first appearance loads data. Later appearances only recompute the fade line from
			// a zero offset, which sets its opacity to 0.
			if (viewModel.IsInitialized) OnScrolled(profileScrollArea, new ScrolledEventArgs(0,0));
			else ViewModel.RefreshDataCommand.Execute(false);
		}

        public async void viewAllLocationsAggregate_Tapped(System.Object sender, System.EventArgs e)
        {
            // If visitedStoreList is null, the null-conditional Count yields null, the comparison
            // is false, and the "No visited store" popup is shown.
            if (ViewModel.visitedStoreList?.Count() > 0)
            {
                var stores = ViewModel.visitedStoreList?.Select(vs => new GenericListItem(vs, vs));
                if (stores != null && stores.Count() > 0) PresentPage(new ValsaNo.Views.Shared.GenericListPage("Visited Locations", stores), false, new HighlightableElementModel()
                {
                    labels = new List<Label>() { storesAggregate, storesAggregateNum }
                });
                else await DisplayPopup("There are no visited stores available to display at this time.");
            }
            else await DisplayPopup("No visited store located.");
        }

        public void viewAllBadgesAggregate_Tapped(System.Object sender, System.EventArgs e)
        {
            PresentPage(new BadgesPage(), false, new HighlightableElementModel()
            {
                labels = new List<Label>() { badgesAggregate, badgesAggregateNum }
            });
        }

        public void viewAllBadges_Tapped(System.Object sender, System.EventArgs e)
        {
            PresentPage(new BadgesPage(), false, new HighlightableElementModel()
            {
                backgrounds = new List<VisualElement>() { badgesSection, badgesNotAvailable },
                labels = new List<Label>() { badgesTitle, badgesSubtitle, badgesArrow }
            });
        }

        public async void viewUniqueBeersAggregate_Tapped(System.Object sender, System.EventArgs e)
        {
            // Beers is a display string, so "0" means none were tried. IsBusy blocks opening the
            // list while the view model is loading.
            if (viewModel.Beers != "0" && !viewModel.IsBusy)
            {
                var page = await GetUniqueBeersPage();
                if(page != null) PresentPage(page, false, new HighlightableElementModel()
                {
                    labels = new List<Label>() { beersAggregate, beersAggregateNum }
                });
            }
        }

        public async void viewUniqueBeers_Tapped(System.Object sender, System.EventArgs e)
        {
            if (viewModel.Beers != "0" && !viewModel.IsBusy)
            {
                var page = await GetUniqueBeersPage();
                if(page != null) PresentPage(page, false, new HighlightableElementModel() 
                {
                    backgrounds = new List<VisualElement>() { beersSection },
                    labels = new List<Label>() { beersTitle, beersSubtitle, beersArrow }
                });
            }
        }

        /// <summary>
        /// Shows a popup and returns null when there are no unique beers, so callers must check for
        /// null before presenting.
        /// </summary>
        private async System.Threading.Tasks.Task<Beers.BeersPage> GetUniqueBeersPage()
        {
            var availableFilters = new List<BeerFilterType>() {
                BeerFilterType.ABV,
                BeerFilterType.Color,
                BeerFilterType.Country,
                BeerFilterType.Rating,
                BeerFilterType.Search,
                BeerFilterType.BottleSize,
                BeerFilterType.Style
            };
            IEnumerable<Beer> beers = await viewModel.GetUniqueBeers();
            if (beers != null && beers.Count() > 0) return new Beers.BeersPage(Beers.BeersPageMode.SubList, "Unique Beers Tried", beers, availableFilters);
            else await DisplayPopup("There are no unique beers available to display at this time.");
            return null;
        }

        public void viewChallenge_Tapped(LoyaltyChallenge challenge)
        {
            if(challenge != null) PresentPage(new Challenges.ChallengeDetailPage(challenge.challenge), false, new HighlightableElementModel() { listItem = challenge });
        }

        public async void listViewStyles_onItemSelected(StyleString style)
        {
            // Unlike the unique-beers list, this filter set includes Loyalty and leaves out Style,
            // because the list is already limited to a single style.
            var availableFilters = new List<BeerFilterType>() {
                BeerFilterType.ABV,
                BeerFilterType.Color,
                BeerFilterType.Country,
                BeerFilterType.Rating,
                BeerFilterType.Search,
                BeerFilterType.BottleSize,
                BeerFilterType.Loyalty
            };
            // For example, a style named "IPA" gives the title "IPA History".
            var title = style.style + " History";
            var page = new Beers.BeersPage(Beers.BeersPageMode.SubList, title, await viewModel.GetBeersByStyle(style.style), availableFilters);
            PresentPage(page, false, new HighlightableElementModel() { listItem = style });
        }

        public void editProfile_Selected(System.Object sender, System.EventArgs e)
        {
            PresentPage(new Shared.Modals.ProfilePage(false), true, new HighlightableElementModel()
            {
                labels = new List<Label>() { editProfileButton },
                fgHighlight = (Color)App.Current.Resources["Fg"]
            });
        }

        public async void viewLeaderboards_Tapped(System.Object sender, System.EventArgs e)
        {
            await DisplayPopup("Leaderboards Coming Soon!");
        }

        void OnScrolled(System.Object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // Opacity grows over the first 50 units of scroll. ScrollY 25 gives 0.5, 80 gives 1.6
            // clamped to 1, and a negative overscroll is clamped to 0.
            var opacity = e.ScrollY / 50;
            fadeLine.Opacity = opacity < 0 ? 0 : (opacity > 1 ? 1 : opacity);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Non-positive widths are skipped. For example, width 400 with Spacing3x of 24 gives a
            // leaderboard width of 304.
            if(width > 0) Resources["leaderboardWidth"] = width - (4 * (double)App.Current.Resources["Spacing3x"]);
        }

        /// <summary>
        /// Pan state: the carousel offset when the drag began, the last total drag, the last
        /// velocity and the last event time.
        /// </summary>
        double startX;
        double lastX = 0;
        double lastV = 0;
        DateTime lastT = DateTime.MinValue;

        public async void panLeaderboard(System.Object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    startX = leaderboardCarousel.TranslationX;
                    lastX = 0;
                    lastT = DateTime.Now;
                    lastV = 0;
                    // The scroll view stops taking input while dragging so it does not compete for
                    // the gesture. It is restored on release.
                    profileScrollArea.InputTransparent = true;
                    break;
                case GestureStatus.Running:
                    leaderboardCarousel.TranslationX = startX + e.TotalX;
                    // Velocity in units per second is the drag change since the previous event
                    // divided by the elapsed time. The first Running event measures from Started.
                    lastV = (e.TotalX - lastX) / TimeSpan.FromTicks(DateTime.Now.Ticks - lastT.Ticks).TotalSeconds;
                    lastT = DateTime.Now;
                    lastX = e.TotalX;
                    break;
                case GestureStatus.Canceled:
                case GestureStatus.Completed:
                default:
                    // On release the position is projected 0.25 seconds ahead. With a width of
                    // 300, a drag of -100 at -400 per second gives -200. Its magnitude exceeds
                    // 150, so the carousel moves to the next leaderboard if one exists. A positive
                    // value moves to the previous one, and the index never goes below 0 or past
                    // the last item.
                    var nextLeaderboard = viewModel.currentLeaderboard;
                    var vAdjustment = lastX + (0.25 * lastV);
                    lastX = 0;
                    lastV = 0;
                    if (Math.Abs(vAdjustment) > leaderboardCarousel.Width / 2)
                    {
                        if (vAdjustment > 0 && viewModel.currentLeaderboard > 0) nextLeaderboard = --viewModel.currentLeaderboard;
                        else if (vAdjustment < 0 && (viewModel.currentLeaderboard + 1 < viewModel.leaderboardCollection.Count)) nextLeaderboard = ++viewModel.currentLeaderboard;
                    }
                    // The carousel slides to minus width times index over 200 ms. After it
                    // settles, the active leaderboard is set unless a refresh is in progress.
                    await leaderboardCarousel.TranslateTo(-1 * leaderboardCarousel.Width * nextLeaderboard, 0, 200, Easing.CubicOut);
                    if(!ViewModel.LeaderboardsRefreshing) viewModel.SetActiveLeaderboard(nextLeaderboard);
                    profileScrollArea.InputTransparent = false;
                    break;
            }
        }
    }
}
