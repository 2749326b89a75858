using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValsaNo.Models.BeerMetadata;
using Xamarin.Forms;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class CountryFilter : BaseBeerFilter
    {
        public CountryFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Country;
            selectionMode = BeerFilterMode.MultiSelect;
            isAvailable = true;
            name = "Country of Origin";

            // Options whose country is absent from the beers become unavailable and lose their
            // selection. The clear entry stays available. A null list leaves every country
            // unavailable.
            refreshOptions = new Command<Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>>>(data => 
            {
                var availableCountryIDs = data.Item1?.Select(b => b.originId).Distinct() ?? Enumerable.Empty<int>();

                // The cast holds because this filter only ever holds CountryFilterOption items.
                foreach(CountryFilterOption option in filterOptions)
                {
                    if(option.id >= 0)
                    {
                        option.IsAvailable = availableCountryIDs.Contains(option.id);
                        option.IsSelected = option.IsAvailable ? option.IsSelected : false;
                    }
                    else
                    {
                        option.IsAvailable = true;
                    }
                }
                optionUpdateComplete?.Execute(null);
            });

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new CountryFilterOption(-1, optionUpdated,"Clear Country Filter", "")
            };

            //attempting to get the origin countrys
            //the await function we are using is not critical to the running of the app, so if it fails...
            //the app will not be effected, we will just not have this option
            //this setup here was put in place because this will be executed within a constructor which does not support async function calls...
            try
            {
                // Blocks on the async call because a constructor cannot await. Any failure leaves
                // only the clear entry.
                IEnumerable<BeerOrigin> origins = beerMetadataService.GetOrigins(false).GetAwaiter().GetResult();

                foreach (BeerOrigin origin in origins)
                {
                    if (origin.originId != 71) //don't include the default origin
                    {
                        filterOptions.Add(new CountryFilterOption(origin.originId, optionUpdated, origin.originName, origin.originImage));
                    }
                }
            }
            catch
            {
            }

            // false sorts before true, so the clear entry (id -1) comes first and the countries
            // follow by name.
            filterOptions = new ObservableCollection<BeerFilterOption>(filterOptions.OrderBy(fo => fo.id >= 0).ThenBy(fo => fo.name));
        }
    }

    public class CountryFilterOption : BeerFilterOption
    {
        public override string optionTag => name;

        public CountryFilterOption(int index, Command updateCommand,
            string displayName, string imagePath)
            : base(updateCommand)
        {
            id = index;
            name = displayName;
            hasImage = true;
            imageUrl = imagePath;
            isMultiSelect = true;

            if(id < 0)
            {
                // The clear entry shows a blank image.
                imageUrl = "blank.png";
            }
        }

        public override bool passFail(Beer beer)
        {
            return beer.originId == id;
        }
    }
}
