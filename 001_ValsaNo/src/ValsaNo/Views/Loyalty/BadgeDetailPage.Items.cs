/*
 * Builds and opens a page listing the items that count toward the current badge. viewItems reads
 * the badge's list type, takes the items already held by the view model or fetches them, and hands
 * the raw JSON payload to GetItemsPage. GetItemsPage turns that payload into beers, food items,
 * grouped entries or plain strings, depending on the type code, and picks a page to match. Picking
 * a grouped or food entry pushes a further page through the three view methods at the end. Load
 * failures are written to view model state on the main thread, and a popup is shown when no page
 * could be built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using ValsaNo.Models;
using ValsaNo.Services;
using ValsaNo.ViewModels;
using ValsaNo.Views.Beers;
using ValsaNo.Views.Shared;
using ValsaNo.Models.BeerFilterDefinitions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Views.Food;

namespace ValsaNo.Views.Loyalty
{
  public partial class BadgeDetailPage : ZENVARIXContentPage
  {
    async private void viewItems(object sender, EventArgs args)
    {
      string type = viewModel.badge.listType;
      // A badge with no list type does nothing here, not even the fallback popup.
      if ( String.IsNullOrWhiteSpace(type) )
      {
        return;
      }

      Page itemsPage = null;
      Task task = null;
      try
      {
        // Reusing items already on the view model avoids a second request.
        if ( viewModel.items != null )
        {
          itemsPage = await GetItemsPage(type, viewModel.items);
        }
        else
        {
          itemsPage = await GetItemsPage(type, await viewModel.getBadgeItems());
        }
      }
      catch ( WebException )
      {
        // A WebException only changes the widget state when the app reports no network; either way
        // itemsPage stays null and the popup below is shown.
        if ( !App.currentNetworkState )
        {
          Device.BeginInvokeOnMainThread(() => viewModel.widgetState = BadgeProfileWidgetState.NoNetwork);
        }
      }
      catch ( ApiResponseException ex )
      {
        Device.BeginInvokeOnMainThread(() => viewModel.errorModel = ex);
      }
      catch ( ApiServiceException ex )
      {
        Crashes.TrackError(ex, new Dictionary<string, string> { { "ErrorLocation", "ValsaNo.ViewModels.BeerProfileViewModel.refreshProfileData() -> Error Loading Badge Contributing Items" } });
        Device.BeginInvokeOnMainThread(() => viewModel.widgetState = BadgeProfileWidgetState.Error);
      }
      catch ( Exception ex )
      {
        // Other failures, such as a payload whose JSON shape does not match its type code, are
        // only tracked, so the user still gets the popup.
        Crashes.TrackError(new ApplicationException("BadgeItemsSelected(): Unable to parse badge item payload", ex));
      }

      // A built page takes priority; the popup appears only when neither a page nor a highlight
      // transition exists.
      if ( itemsPage != null )
      {
        PresentPage(itemsPage, false, highlightAction: new HighlightableElementModel { buttons = new List<Button> { sender as Button }, transitions = task != null ? new List<Task> { task } : null });
      }
      else if ( task != null )
      {
        highlightElement(button: sender as Button, transition: new List<Task> { task });
      }
      else
      {
        await DisplayPopup(message: "Unable to display items contributing to this badge.");
      }
    }

    async private Task<Page> GetItemsPage(string type, object itemsPayload)
    {
      IEnumerable<BeerFilterType> availableFilters = new List<BeerFilterType> { BeerFilterType.Search };
      // Metadata is fetched before the type switch, whatever the type; a new service instance is
      // used when none is registered.
      var metadata = await ( DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService() ).GetAllMedatata(false);

      // BEER and FOOD expect a JSON array, KVBR and KVFD a JSON object of key-to-list pairs, and
      // any other code an array of strings.
      switch ( type )
      {
        case "BEER":
          IEnumerable<Beer> beerItems = ( itemsPayload as JArray )?.ToObject<IEnumerable<Beer>>();
          if ( beerItems != null && beerItems.Count() > 0 && metadata != null )
          {
            // Up to five beers are filled with metadata at once; this is skipped for an empty list
            // or missing metadata.
            Parallel.ForEach(beerItems, new ParallelOptions { MaxDegreeOfParallelism = 5 }, beer => { beer.populateMetadata(metadata); });
          }
          return new BeersPage(BeersPageMode.SubList, $"{viewModel.badge.badgeTitle} Beers", beerItems, availableFilters);

        case "FOOD":
          IEnumerable<FoodItem> foodItems = ( itemsPayload as JArray )?.ToObject<IEnumerable<FoodItem>>();
          return new GenericListPage($"{viewModel.badge.badgeTitle} Contributions", foodItems.Select(f => new GenericListItem(list: f, title: f.foodName)),
                                     new Command<FoodItem>(async f => await viewFoodItem(f)), false);

        case "KVBR":
          // For example, {"IPA":[beer1,beer2]} becomes one row titled "IPA", and selecting it
          // opens those two beers.
          var beerKeyValues = ( itemsPayload as JObject )?.ToObject<Dictionary<string, IEnumerable<Beer>>>();
          return new GenericListPage($"{viewModel.badge.badgeTitle} Contributions", beerKeyValues?.Select(kv => new GenericListItem(list: kv, title: kv.Key)).ToList(),
                                     new Command<KeyValuePair<string, IEnumerable<Beer>>>(async kv => await viewBeersByStyle(kv)), false);

        case "KVFD":
          var foodKeyValues = ( itemsPayload as JObject )?.ToObject<Dictionary<string, IEnumerable<string>>>();
          return new GenericListPage($"{viewModel.badge.badgeTitle} Contributions", foodKeyValues?.Select(kv => new GenericListItem(list: kv, title: kv.Key)).ToList(),
                                     new Command<KeyValuePair<string, IEnumerable<string>>>(async kv => await viewFoodItemsByCourse(kv)), false);

        default:
          var listItems = ( itemsPayload as JArray )?.ToObject<IEnumerable<string>>();
          return new GenericListPage($"{viewModel.badge.badgeTitle} Contributions", listItems.Select(li => new GenericListItem(list: li, title: li)));
      }
    }

    async private Task viewFoodItem(FoodItem food)
    {
      await Navigation.PushAsync(new FoodDetailPage(new FoodDetailViewModel(food)));
    }

    async private Task viewBeersByStyle(KeyValuePair<string, IEnumerable<Beer>> styleBeers)
    {
      var metadata = await ( DependencyService.Get<BeerMetadataService>() ?? new BeerMetadataService() ).GetAllMedatata(false);
      // Metadata is filled in before the push, so the beers page gets beers that already have it.
      foreach ( var beer in styleBeers.Value ) beer.populateMetadata(metadata);
      await Navigation.PushAsync(new BeersPage(BeersPageMode.SubList, $"{styleBeers.Key} Beers", styleBeers.Value, new List<BeerFilterType> { BeerFilterType.Search }));
    }

    async private Task viewFoodItemsByCourse(KeyValuePair<string, IEnumerable<string>> course)
    {
      // Each course name serves as both the row's value and its title.
      await Navigation.PushAsync(new GenericListPage(course.Key, course.Value.Select(name => new GenericListItem(list: name, title: name))));
    }
  }
}
