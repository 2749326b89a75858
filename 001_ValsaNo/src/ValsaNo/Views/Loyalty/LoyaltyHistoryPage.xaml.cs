/*
 * Shows the reward transactions page, binding a view model it creates itself and loading records
 * on appearance only while the view model's display collection is empty.
 */
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyHistoryPage : ZENVARIXLoyaltyContentPage<LoyaltyHistoryViewModel>
    {
        readonly LoyaltyHistoryViewModel viewModel;

        public LoyaltyHistoryPage()
        {
            InitializeComponent();

            // The same instance is kept in the field so OnAppearing can check its collection
            // without casting BindingContext.
            this.BindingContext = viewModel = new LoyaltyHistoryViewModel();

            viewModel.Title = "Reward Transactions";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Check existing records
            if (viewModel.displayCollection.Count == 0)
            {
                viewModel.LoadCollectionCommand.Execute(false);
            }
        }

    }
}
