/*
 * Code-behind for an alcohol detail page that binds its XAML to a view model, either passed in by
 * the caller or built around a new, blank AlcoholItem.
 */
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Alcohol
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlcoholDetailPage : ZENVARIXContentPage
    {
        AlcoholDetailViewModel viewModel;

        public AlcoholDetailPage(AlcoholDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }

        public AlcoholDetailPage()
        {
            InitializeComponent();

            // With no item supplied, a fresh AlcoholItem backs the view model.
            var alcoholItem = new AlcoholItem();

            viewModel = new AlcoholDetailViewModel(alcoholItem);
            BindingContext = this.viewModel;
        }
    }
}
