/*
 * Builds the side menu and turns each tap into navigation with a highlight effect. The constructor
 * sets the list's item template and binds a MenuViewModel. List taps go to highlightElement
 * together with a navigation task. The sign-in, settings, locations and profile handlers each pass
 * PresentPage a new page and a HighlightableElementModel naming the controls to highlight. goHome
 * selects the first menu item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Views;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using ValsaNo.Views.Locations;

namespace ValsaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ZENVARIXContentPage
    {
        MenuViewModel viewModel;

        public MenuPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because listViewMenu exists only once the XAML has
            // loaded.
            listViewMenu.ItemTemplate = MenuItemTemplate();
            // The field keeps the view model so goHome can reach its menuItems.
            BindingContext = viewModel = new MenuViewModel();
        }

        public void listViewMenu_Selected (object sender, ItemTappedEventArgs e)
        {
            HomeMenuItem item = e.Item as HomeMenuItem;
            // item is null when the tapped object is not a HomeMenuItem; disabled entries are
            // ignored.
            if (item != null && item.Disabled == false)
            {
                // NavigateFromMenu is called while the list is being built, so navigation starts
                // before highlightElement receives the task.
                highlightElement(new HighlightableElementModel()
                {
                    listItem = item,
                    transitions = new List<Task> {
                        (Application.Current.MainPage as MainPage).NavigateFromMenu(item.ItemType)
                    }
                });
            }
        }

        public void signIn_Selected (object sender, EventArgs e)
        {
            PresentPage(new LoginPage(null), true, new HighlightableElementModel() {
                labels = new List<Label> { noLoginSheild, noLoginText, noLoginArrow },
                frames = new List<Frame> { noLoginFrame },
            });
        }

        void settings_Selected (object sender, EventArgs e)
        {
            PresentPage(new SettingsPage(), true, new HighlightableElementModel()
            {
                labels = new List<Label> { settingsButton },
                runParallel = false,
                fgHighlight = (Color)Application.Current.Resources["Fg"]
            });
        }

        void locations_Selected (object sender, EventArgs e)
        {
            PresentPage(new LocationsPage(LocationsPageMode.Picker, "SET AS CURRENT STORE", null), true, new HighlightableElementModel()
            {
                backgrounds = new List<VisualElement> { locationShortcutFrame },
                labels = new List<Label> { locationShortcut },
                runParallel = false,
                callback = () => (Application.Current.MainPage as MainPage).IsPresented = false
            });
        }

        internal void goHome()
        {
            // Requires menuItems to hold at least one entry.
            listViewMenu.SelectedItem = viewModel.menuItems[0];
        }

        public void editProfile_Selected (object sender, EventArgs e)
        {
            PresentPage(new ProfilePage(false), true, new HighlightableElementModel()
            {
                labels = new List<Label> { editProfileButton },
                runParallel = false,
                fgHighlight = (Color)Application.Current.Resources["Fg"]
            });
        }
    }
}
