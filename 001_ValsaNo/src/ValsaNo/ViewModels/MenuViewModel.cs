/*
 * Backs the side menu with its fixed list of navigation items, the app version, the signed-in
 * member's name and card, and the selected store's name. Login, logout and LocationChanged
 * messages keep these in step. loggedIn and locationAvailable are computed on each read, so the
 * handlers raise their change notifications by hand after updating the state behind them.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using ValsaNo.Services;
using ValsaNo.Models;

namespace ValsaNo.ViewModels
{
    public class MenuViewModel : BaseViewModel
	{
		public ObservableCollection<HomeMenuItem> menuItems { get; set; }
        public string VersionNumber { get; set; }

        /// <summary>
        /// Reads UserAuthority each time it is accessed; the setter does nothing, so bindings
        /// refresh only when OnPropertyChanged("loggedIn") is raised.
        /// </summary>
        public bool loggedIn { get => UserAuthority.Current.IsLoggedIn; set { } }
        private string fullName = string.Empty;
        private string cardNumber = string.Empty;
        public string FullName { get { return fullName; } set { SetProperty(ref fullName, value); } }
        public string CardNumber { get { return cardNumber; } set { SetProperty(ref cardNumber, value); } }

        private string location = "";
        public string Location { get { return location; } set { SetProperty(ref location, value); } }
        /// <summary>
        /// A negative store id means no location is selected; it is re-announced from the
        /// LocationChanged handler.
        /// </summary>
        public bool locationAvailable { get => App.currentStoreId >= 0; }
        
        public MenuViewModel()
		{

            VersionNumber = "v" + VersionTracking.CurrentVersion;
            Location = (App.currentStoreId >= 0) ? App.currentStoreName : "";

            // Items appear in this order, and each ItemType is what navigation switches on.
            menuItems = new ObservableCollection<HomeMenuItem>(new[]
            {
                new HomeMenuItem { ItemType = MenuItemType.Home, Title = "Home" },
                new HomeMenuItem { ItemType = MenuItemType.Rewards, Title = "My Rewards" },
                new HomeMenuItem { ItemType = MenuItemType.BeerProfile, Title = "Beer Profile" },
                new HomeMenuItem { ItemType = MenuItemType.ReferAFriend, Title = "Refer-A-Friend" },
                new HomeMenuItem { ItemType = MenuItemType.Beer, Title = "Find a Beer" },
                new HomeMenuItem { ItemType = MenuItemType.Food, Title = "Food"},
                new HomeMenuItem { ItemType = MenuItemType.Cocktails, Title = "Wine & Spirits"},
                new HomeMenuItem { ItemType = MenuItemType.Locations, Title = "Locations" },
                new HomeMenuItem { ItemType = MenuItemType.Events, Title = "Events" },
                new HomeMenuItem { ItemType = MenuItemType.GiftCards, Title = "Gift Cards" },
                new HomeMenuItem { ItemType = MenuItemType.Support, Title = "Customer Support" },
            });
            // Fills the profile right away if a session already exists when the menu is built.
            if (loggedIn) UpdateProfile();

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedIn", (sender) => UpdateProfile());

            MessagingCenter.Subscribe<UserAuthority>(this, "LoyaltyUserLoggedOut", (sender) => {
                // The chained assignment clears both fields, and then the loggedIn notification
                // hides the profile area.
                FullName = CardNumber = string.Empty;
                OnPropertyChanged("loggedIn");
            });

            //Keep the location display settings up to date using evnet driven store location data
            MessagingCenter.Subscribe<StoreService, Store>(this, "LocationChanged", (sender, store) => {
                Location = store != null ? store.storeName : "";
                OnPropertyChanged("locationAvailable");
            });
        }

        /// <summary>
        /// Assumes a logged-in session with a non-null Token; it is only called after a login check
        /// or a login message.
        /// </summary>
        void UpdateProfile()
        {
            FullName = UserAuthority.Current.Token.memberName;
            CardNumber = UserAuthority.Current.Token.cardFormatted;
            OnPropertyChanged("loggedIn");
        }
    }
}
