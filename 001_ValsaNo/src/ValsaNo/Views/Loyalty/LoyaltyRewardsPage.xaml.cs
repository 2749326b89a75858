/*
 * Hosts a Xamarin.Forms page listing loyalty rewards, bound to a LoyaltyRewardsViewModel that the
 * constructor creates and hands the page's main layout. When a signed-in user first sees the page,
 * it triggers the view model's refresh command, and two tap handlers open the profile and history
 * pages through PresentPage, highlighting the tapped control.
 */
using System;
using System.Collections.Generic;
using ValsaNo.Models;
using ValsaNo.Views.Shared.Modals;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyRewardsPage : ZENVARIXLoyaltyContentPage<LoyaltyRewardsViewModel>
    {
        public LoyaltyRewardsPage()
        {
            // Must run first, since mainLayout and listViewRewards are only created here and are
            // used just below.
            InitializeComponent();

            //The reward cells read the app level sizes and styles through the page resources
            Resources.MergedDictionaries.Add(Application.Current.Resources);
            loyaltyDependentItem = "your rewards";
            BindingContext = new LoyaltyRewardsViewModel() { MainLayout = mainLayout };

            listViewRewards.ItemTemplate = LoadDataTemplate();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //First load once signed in, later loads come from pull to refresh and sign in
            if (UserAuthority.Current.IsLoggedIn && !ViewModel.IsInitialized && !ViewModel.IsBusy)
            {
                ViewModel.RefreshListCommand.Execute(false);
            }
        }

        public void editProfile_Selected(object sender, EventArgs e)
        {
            PresentPage(new ProfilePage(false), true, new HighlightableElementModel()
            {
                labels = new List<Label>() { editProfileButton },
                fgHighlight = (Color)Application.Current.Resources["Fg"]
            });
        }

        public void historyButton_Tapped(object sender, EventArgs e)
        {
            // Here the tapped Frame is passed for highlighting, not a Label, with no foreground
            // colour set.
            PresentPage(new LoyaltyHistoryPage(), false, new HighlightableElementModel()
            {
                frames = new List<Frame>() { historyButton }
            });
        }
    }
}
