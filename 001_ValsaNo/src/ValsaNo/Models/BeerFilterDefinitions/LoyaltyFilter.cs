/*
 * Defines the loyalty filter, which is usable only while a user is logged in, and its options for
 * beers the user has or has not tried. Availability is gated in the IsAvailable setter and kept
 * current by UserAuthority login and logout messages and by each options refresh. A refresh also
 * clears any selections when the filter turns off. An option's test both decides whether the beer
 * passes and, as a side effect, marks some of its packages unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace ValsaNo.Models.BeerFilterDefinitions
{
    public class LoyaltyFilter : BaseBeerFilter
    {
        /// <summary>
        /// Every write goes through checkAvailablility, so setting true while logged out still
        /// stores false.
        /// </summary>
        public override bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, checkAvailablility(value));
        }

        public LoyaltyFilter(Command updateCommand,
            Command expandCommand)
            : base(updateCommand, expandCommand)
        {
            type = BeerFilterType.Loyalty;
            selectionMode = BeerFilterMode.SingleSelection;
            IsAvailable = checkAvailablility(true);
            name = "Loyalty";

            refreshOptions = new Command<Tuple<IEnumerable<Beer>, IEnumerable<BaseBeerFilter>>>(data => 
            {
                // The refresh ignores the beer data and only re-checks login, so after a logout
                // the filter's selections are cleared on the next refresh.
                IsAvailable = checkAvailablility(IsAvailable);

                //if the loyalty filter is off then we need to make sure that any options that were selected earlier are re-set
                //this will prevent the filter being badly configured
                if (!IsAvailable)
                {
                    foreach (var option in filterOptions.Where(fo => fo.IsSelected == true))
                    {
                        option.IsSelected = false;
                    }
                }

                optionUpdateComplete?.Execute(null);
            });

            filterOptions = new ObservableCollection<BeerFilterOption>()
            {
                new LoyaltyFilterOption(-1, optionUpdated, "Clear Loyalty Filter", false),
                new LoyaltyFilterOption(0, optionUpdated, "Beers I’ve tried", true),
                new LoyaltyFilterOption(1, optionUpdated, "Beers I have NOT tried", false),
            };

            // The login message sets true, which the setter keeps only if UserAuthority.Current
            // reports a logged-in user; the logout message always turns the filter off.
            MessagingCenter.Subscribe<UserAuthority>
            (this, $"LoyaltyUserLoggedIn", (sender) =>
            {
                IsAvailable = true;
            });

            MessagingCenter.Subscribe<UserAuthority>
            (this, $"LoyaltyUserLoggedOut", (sender) =>
            {
                IsAvailable = false;
            });
        }

        /// <summary>
        /// Returns true only when both the passed value and the current login state are true.
        /// </summary>
        private bool checkAvailablility(bool value)
        {
            if (UserAuthority.Current.IsLoggedIn && value)
            {
                return true;
            }
            return false;
        }
    }

    public class LoyaltyFilterOption : BeerFilterOption
    {
        /// <summary>
        /// Chooses the side being tested: true requires tried beers and keeps loyalty packages,
        /// false requires untried beers and drops loyalty packages.
        /// </summary>
        public bool onList { get; set; }

        public override string optionTag
        {
            get
            {
                if (!onList)
                {
                    return "Beers not on list";
                }
                return "Beer on list";
            }
        }

        public LoyaltyFilterOption(int index, Command updateCommand,
            string displayName, bool isOnList)
            : base(updateCommand)
        {
            id = index;
            IsAvailable = true;
            name = displayName;
            hasImage = false;
            imageUrl = null;
            isMultiSelect = false;
            onList = isOnList;
        }

        public override bool passFail(Beer beer)
        {
            bool toReturn = true;

            if (onList)
            {
                toReturn = beer.tried;
                //so, if they are tried we need to remove the non-loyalty packages...
                foreach (Package package in beer.StorePackages.Where(sp => !beer.LoyaltyPackages.Select(lp => lp.packageId).Contains(sp.packageId)))
                {
                    package.IsAvailable = false;
                }
            }
            else
            {
                toReturn = !beer.tried;
                //if they are not tried we need to switch off the loyalty packages
                foreach (Package package in beer.StorePackages.Where(sp => beer.LoyaltyPackages.Select(lp => lp.packageId).Contains(sp.packageId)))
                {
                    package.IsAvailable = false;
                }
            }

            //if no store packages are left available then this beer does not pass
            if (beer.StorePackages.Count(p => p.IsAvailable) == 0)
            {
                toReturn = false;
            }

            return toReturn;
        }
    }
}
