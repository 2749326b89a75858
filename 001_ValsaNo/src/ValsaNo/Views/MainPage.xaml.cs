/*
 * A master-detail shell that swaps the detail area between lazily created menu pages and blocks
 * overlapping transitions. It also applies the saved light theme at startup and reacts to shake
 * messages, server changes, back presses and orientation changes. On Android the detail stays one
 * NavigationPage whose root page is replaced. On other platforms each page is wrapped in its own
 * NavigationPage and assigned to Detail. Turning to landscape pushes a cached check-in modal, and
 * turning back to portrait pops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.Themes;
using ValsaNo.Views.CheckIn;
using ValsaNo.Views.Events;
using ValsaNo.Views.Food;
using ValsaNo.Views.GiftCards;
using ValsaNo.Views.Locations;
using ValsaNo.Views.Loyalty;
using ValsaNo.Views.Shared.Modals;
using ValsaNo.Views.Support;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : MasterDetailPage
    {
		/// <summary>
		/// Set for the whole run of NavigateFromMenu, so a second call made before the first
		/// finishes returns at once and is dropped.
		/// </summary>
		bool isTransitioning;
		/// <summary>
		/// Last orientation given to AllocateSize; it starts false, so a first portrait report does
		/// nothing and a first landscape report shows check-in.
		/// </summary>
		bool isLandscape;

		/// <summary>
		/// Null whenever Detail is not a NavigationPage; OnBackButtonPressed checks for that.
		/// </summary>
		NavigationPage nav =>
            Detail as NavigationPage;

        /// <summary>
        /// Milliseconds for each half of the Android fade-out and fade-in around a page swap.
        /// </summary>
        uint fadeTime = 25;
        /// <summary>
        /// Cache of menu pages; a null value means the page is built on the next visit.
        /// </summary>
        Dictionary<MenuItemType, Page> MenuPages = new Dictionary<MenuItemType, Page>();
        /// <summary>
        /// Only the check-in entry is used here; a null value forces a new CheckInPage on the next
        /// landscape turn.
        /// </summary>
        Dictionary<ModalItemType, Page> ModalPages = new Dictionary<ModalItemType, Page>();

        public MainPage()
        {
            InitializeComponent();

            // With the default of false the merged theme is left as it is; otherwise whichever of
            // the two theme dictionaries is present is removed before the light one is added.
            if(Preferences.Get(PreferenceKeySettings.LightTheme.ToString(), false, PreferenceKeyShareName.Settings.ToString()))
            {
                Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.FirstOrDefault(md => md is ZENVARIXDark || md is ZENVARIXLight));
                Application.Current.Resources.MergedDictionaries.Add(new ZENVARIXLight());
            }

            MasterBehavior = MasterBehavior.SplitOnLandscape;

            // Seeds Home from the XAML detail. Android stores the root page because Android
            // navigation compares against nav.RootPage. Other platforms store the NavigationPage
            // itself, so the Detail != newPage check skips choosing Home again.
            MenuPages.Add(MenuItemType.Home, Device.RuntimePlatform == "Android" ? nav.RootPage : nav);


            // Only runs with a store selected (id >= 0). It opens the beer detail modal unless one
            // is already on the modal stack as a NavigationPage root. Otherwise it shows an alert
            // and vibrates twice.
            MessagingCenter.Subscribe<Sensors.ShakeDetector, System.Numerics.Vector3>(this, "ShakeGestureTriggered", async (sender, accels) =>
            {
                if(App.currentStoreId >= 0)
                {
                    Vibration.Vibrate();
                    if (!(Navigation.ModalStack?.Any(m => (m as NavigationPage)?.RootPage?.GetType() == typeof(Views.Beers.BeerDetailPage)) ?? false))
                    {
                        Device.BeginInvokeOnMainThread(async () => await Navigation.PushModalAsync(new NavigationPage(new Views.Beers.BeerDetailPage())));
                    }
                }
                else
                {
                    var message = DisplayAlert("Location Required", "You must select a location before finding random beers.", "OK");
                
                    // Runs alongside the alert: two 150 ms pulses with a 150 ms gap, and both
                    // tasks are awaited together.
                    var vibration = Task.Run(async () =>
                    {
                        Vibration.Vibrate(150);
                        await Task.Delay(150);
                        Vibration.Vibrate(150);
                    });

                    await Task.WhenAll(message, vibration);
                }
            });

			// Drops every cached menu page except Home so the next visit builds it fresh; the keys
			// are copied first because removing from a dictionary while enumerating it throws.
			MessagingCenter.Subscribe<Views.Shared.Modals.DevToolsPage>(this, "ServerChanged", (sender) =>
			{
				foreach (var page in MenuPages.Keys.ToArray())
				{
					if (page != MenuItemType.Home)
						MenuPages.Remove(page);
				}
			});

            DeviceDisplay.MainDisplayInfoChanged += OnMainDisplayInfoChanged;

            if (!App.currentNetworkState)
            {
                DisplayNoNetwork();
            }
        }

        async void DisplayNoNetwork()
        {
            await Task.Delay(100);
            await DisplayAlert("No Network Connection", "It looks like you aren't connected to the internet. No worries, you can still use the app, but you may find that the info shown is out of date.", "Close");
        }

        public async Task NavigateFromMenu(MenuItemType menuItem)
        {
			// Spam navigation prevention
			if(isTransitioning)
			{
				return;
			}

			isTransitioning = true;

            // Lazy loading for pages
            if (!MenuPages.ContainsKey(menuItem) || MenuPages[menuItem] == null)
            {
                if (MenuPages.ContainsKey(menuItem))
                    MenuPages.Remove(menuItem);

                switch (menuItem)
                {
                    case MenuItemType.Home:
                        MenuPages.Add(menuItem, GetPage(new Views.Home.HomePage()));
                        break;
                    case MenuItemType.Locations:
                        MenuPages.Add(menuItem, GetPage(new Views.Locations.LocationsPage(LocationsPageMode.Browser, buttonText: "SET AS CURRENT STORE")));
                        break;
                    case MenuItemType.Events:
                        MenuPages.Add(menuItem, GetPage(new Views.Events.EventsPage()));
                        break;
                    case MenuItemType.GiftCards:
                        MenuPages.Add(menuItem, GetPage(new GiftCardsPage()));
                        break;
                    case MenuItemType.Food:
                        MenuPages.Add(menuItem, GetPage(new FoodMenusPage()));
                        break;
                    case MenuItemType.Beer:
						// On iOS a null is stored, so this branch runs on every visit and the step
						// below always builds a new BeersPage.
						if(Device.RuntimePlatform == Device.iOS)
						{
							MenuPages.Add(menuItem, null);
						}
						else
						{
							MenuPages.Add(menuItem, GetPage(new Views.Beers.BeersPage(Views.Beers.BeersPageMode.FindABeer)));
						}
                        break;
                    case MenuItemType.Rewards:
                        MenuPages.Add(menuItem, GetPage(new Views.Loyalty.LoyaltyRewardsPage()));
                        break;
                    case MenuItemType.BeerProfile:
                        MenuPages.Add(menuItem, GetPage(new Views.Loyalty.BeerProfilePage()));
                        break;
                    case MenuItemType.Support:
                        MenuPages.Add(menuItem, GetPage(new Views.Support.FAQPage()));
                        break;
                    case MenuItemType.Cocktails:
                        MenuPages.Add(menuItem, GetPage(new Views.Alcohol.AlcoholPage()));
                        break;
                    case MenuItemType.ReferAFriend:
                        MenuPages.Add(menuItem, GetPage(new Views.Loyalty.ReferAFriendPage()));
                        break;
                }
            }

            MenuPages.TryGetValue(menuItem, out Page newPage);

            if(menuItem == MenuItemType.Beer && Device.RuntimePlatform == Device.iOS)
            {
                newPage = GetPage(new Views.Beers.BeersPage(Views.Beers.BeersPageMode.FindABeer));
            }

            // Nothing is swapped when the page is missing or already shown; the flag is still
            // cleared and the menu still closed.
            if (newPage != null && Detail != newPage)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // A page that is already the root is left alone. Otherwise the current page
                    // fades out, the new page is inserted under the root, and a non-animated pop
                    // to root leaves the new page as the only page on the stack. Its title is
                    // copied to Detail and the page fades back in.
                    if (newPage != nav.RootPage)
                    {
                        await nav.CurrentPage.FadeTo(0, fadeTime, Easing.CubicIn);
                        Detail.Navigation.InsertPageBefore(newPage, nav.RootPage);
                        await Detail.Navigation.PopToRootAsync(false);
                        Detail.Title = newPage.Title;
                        await nav.CurrentPage.FadeTo(1, fadeTime, Easing.CubicOut);
                    }
                }
				else
				{
					// Other platforms wait 100 ms and then replace the whole Detail.
					await Task.Delay(100);
                    Detail = newPage;
                }
            }

			isTransitioning = false;
            IsPresented = false;
        }

        /// <summary>
        /// Android pages go straight into the shared NavigationPage, so only the other platforms
        /// get a NavigationPage wrapper.
        /// </summary>
        Page GetPage(Page page)
        {
            if (Device.RuntimePlatform == Device.Android)
                return page;

            return new NavigationPage(page);
        }

        /// <summary>
        /// An open menu is closed first. At the root of the detail stack, a Home root on Android
        /// gets default handling. Other roots let the detail handle the press, and if it doesn't,
        /// the user goes back to Home. NavigateFromMenu is started without awaiting it, so true is
        /// returned at once.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (IsPresented)
            {
                IsPresented = false;
                return true;
            }

            if (nav != null && nav.CurrentPage == nav.RootPage)
            {
                if (Device.RuntimePlatform == Device.Android || (!(nav.RootPage is Views.Home.HomePage) && nav.StackDepth == 1))
                {
                    if (nav.RootPage is Views.Home.HomePage)
                        return base.OnBackButtonPressed();

                    if (Detail.SendBackButtonPressed())
                        return true;
                }

                NavigateFromMenu(MenuItemType.Home);
                return true;
            }

            // Deeper in a stack, the default handler pops the page.
            return base.OnBackButtonPressed();
        }

        void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            AllocateSize(e.DisplayInfo.Orientation == DisplayOrientation.Landscape);
        }

        /// <summary>
        /// Show or hide only runs when the orientation actually changes; repeated reports of the
        /// same orientation do nothing.
        /// </summary>
        public void AllocateSize(bool landscape)
        {
            if(isLandscape != landscape)
            {
                if (landscape)
                    ShowCheckIn();
                else
                    HideCheckIn();
            }

            isLandscape = landscape;
        }

        void ShowCheckIn()
        {
            Page checkInPage;

            // A cached page is reused with dismissOnAppear cleared; if there is no page, a new one
            // is created and stored in the cache.
            if (ModalPages.ContainsKey(ModalItemType.CheckIn) && ModalPages[ModalItemType.CheckIn] != null)
            {
                checkInPage = ModalPages[ModalItemType.CheckIn];
                (checkInPage as CheckInPage).dismissOnAppear = false;
            }
            else
                checkInPage = ModalPages[ModalItemType.CheckIn] = new CheckInPage();            

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pushes only if the page is neither on the modal stack nor already parented, so
                // repeated landscape events don't push it twice.
                if (!(Navigation.ModalStack?.Contains(checkInPage) ?? false) && checkInPage.Parent == null)
                {
                    await Navigation.PushModalAsync(checkInPage, false);
                }
            });
        }

        void HideCheckIn()
        {
            // The page is read before dispatching, so the comparison below uses the instance that
            // was cached when this call was made.
            var checkInPage = ModalPages.ContainsKey(ModalItemType.CheckIn) ? ModalPages[ModalItemType.CheckIn] : null;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pops only when check-in is the top modal. On iOS below 13 the cached page is
                // then dropped, so the next landscape turn builds a new one. Otherwise the cached
                // page's dismissOnAppear flag is set instead of popping it.
                if (Navigation.ModalStack?.LastOrDefault() == checkInPage)
                {
                    await Navigation.PopModalAsync(false);

                    if (Device.RuntimePlatform == Device.iOS && Xamarin.Essentials.DeviceInfo.Version.Major < 13)
                        ModalPages[ModalItemType.CheckIn] = null;
                }
                else
                {
                    (ModalPages[ModalItemType.CheckIn] as CheckInPage).dismissOnAppear = true;
                }
            });
        }
    }
}
