/*
 * Handles a tap on a challenge step. It reads the item's type code and turns its JSON payload into
 * beers, food items or popup content, then chooses a page to open or starts work without waiting
 * for it. Beer payloads are first given metadata from a shared service. If a page was chosen, it
 * is presented with the item and any pending task as a highlight model; otherwise the item is only
 * highlighted. Failures in the switch are sent to crash tracking and shown to the user in a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using ValsaNo.Models;
using ValsaNo.Models.BeerFilterDefinitions;
using ValsaNo.Services;
using ValsaNo.ViewModels;
using ValsaNo.Views.Beers;
using ValsaNo.Views.Food;
using ValsaNo.Views.Loyalty;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ValsaNo.Views.Challenges
{
    public partial class ChallengeDetailPage : ZENVARIXContentPage
    {
        async Task ChallengeItemSelected(ChallengeItem item)
        {
            if (item == null) return;

            // Holds work started but not awaited, which is passed on as the highlight transition.
            Task nonBlockingTask = null;
            Page pageToNavigateTo = null;

            try
            {
                switch (item.itemType)
                {
                    case "KVBR":
                    case "BEER":
                        // The cast throws if the payload is not a JSON array, and the catch below
                        // handles that.
                        var beers = ((JArray)item.payload).ToObject<IEnumerable<Beer>>();
                        // Falls back to a new service instance when none is registered.
                        BeerMetadataService metadataService = DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService();
                        BeerMetadataCollection metadata = await metadataService.GetAllMedatata().ConfigureAwait(true);
                        ParallelOptions parallelOptions = new ParallelOptions()
                        {
                            MaxDegreeOfParallelism = 5
                        };
                        // Fills metadata on each beer, with at most five running at once; this
                        // blocks until all are done, before any page is built.
                        Parallel.ForEach(beers, parallelOptions, beer => beer.populateMetadata(metadata));
                        // Exactly one beer opens its detail page; zero or several open a filtered
                        // sub-list.
                        if (beers.Count() == 1)
                        {
                            pageToNavigateTo = new BeerDetailPage(new BeerDetailViewModel(beers.FirstOrDefault()));
                        }
                        else
                        {
                            var beerFilters = new List<BeerFilterType> { BeerFilterType.Package, BeerFilterType.ABV, BeerFilterType.Color, BeerFilterType.Country, BeerFilterType.Rating, BeerFilterType.Search, BeerFilterType.BottleSize, BeerFilterType.Style, BeerFilterType.Loyalty };
                            pageToNavigateTo = new BeersPage(BeersPageMode.SubList, "Challenge Beers", beers, beerFilters);
                        }
                        break;
                    case "FOOD":
                        // FOOD carries a single object, while KVFD below carries an array.
                        var food = ((JObject)item.payload).ToObject<FoodItem>();
                        pageToNavigateTo = new FoodDetailPage(new FoodDetailViewModel(food));
                        break;
                    case "KVFD":
                        var foodItems = ((JArray)item.payload).ToObject<IEnumerable<FoodItem>>();
                        if (foodItems.Count() == 1)
                        {
                            pageToNavigateTo = new FoodDetailPage(new FoodDetailViewModel(foodItems.FirstOrDefault()));
                        }
                        else
                        {
                            // The sub-list menu takes the challenge item's name as its title.
                            var menu = new FoodMenu() { foodItems = foodItems, name = item.itemName };
                            pageToNavigateTo = new FoodPage(menu, FoodPageMode.SubList);
                        }
                        break;
                    case "RWRD":
                        var rewardsPage = new LoyaltyRewardsPage();
                        // For a completed challenge, rewards state is refreshed behind a loading
                        // popup before the page is shown. Task.Run only queues this on the main
                        // thread, so the task ends once it is queued, not when the page appears.
                        if (viewModel.Challenge.complete)
                        {
                            nonBlockingTask = Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
                            {
                                var rewardsLoadingIndicator = await DisplayLoading("Loading Your Rewards");
                                await viewModel.EnsureRewardsState();
                                rewardsLoadingIndicator.DismissPopup(true);
                                PresentPage(rewardsPage, false);
                            }));
                        }
                        else
                        {
                            // For an incomplete challenge, the rewards page opens at once with no
                            // refresh.
                            pageToNavigateTo = rewardsPage;
                        }
                        break;
                    case "INFO":
                        nonBlockingTask = Task.Run(() => Device.BeginInvokeOnMainThread(async () => await DisplayPopup(item.payload)));
                        break;
                    case "BDGE":
                        pageToNavigateTo = new BadgesPage();
                        break;
                    // Unknown type codes leave both variables null, so the item is only
                    // highlighted.
                    default:
                        break;
                }
            }
            catch (Exception error)
            {
                // Any exception from a cast, conversion or metadata fetch ends up here.
                Crashes.TrackError(new ApplicationException("ChallengeItemSelected(): Unable to parse challenge item payload",error));
                // The error popup replaces any task started earlier.
                nonBlockingTask = DisplayPopup("Unable to get details for this step of the challenge.");
            }

            if (pageToNavigateTo != null)
            {
                // The transition list is null when no task was started.
                PresentPage(pageToNavigateTo, false, new HighlightableElementModel { listItem = item, transitions = nonBlockingTask != null ? new List<Task> { nonBlockingTask } : null });
            }
            else
            {
                highlightElement(listItem: item, transition: nonBlockingTask != null ? new List<Task> { nonBlockingTask } : null);
            }
        }
    }
}
