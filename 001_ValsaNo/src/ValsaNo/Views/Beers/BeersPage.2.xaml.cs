using System.Linq;
using Xamarin.Forms;
using ValsaNo.ViewModels;
using ValsaNo.Models;
using Syncfusion.SfNavigationDrawer.XForms;
using ValsaNo.Helpers;
using ValsaNo.WebServices;
using Microsoft.AppCenter.Analytics;
using ValsaNo.Cells;
using ValsaNo.Models.BeerFilterDefinitions;

namespace ValsaNo.Views.Beers
{
    public partial class BeersPage : ZENVARIXLocationContentPage<BeersViewModel, Beer, ListBeer>
    {
        void SelectPackageGroup(BeerPackageGroup packageGroup)
        {
            packageFilter_all.TextColor = packageGroup == BeerPackageGroup.none ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];
            packageFilter_drafts.TextColor = packageGroup == BeerPackageGroup.drafts ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];
            packageFilter_bottles.TextColor = packageGroup == BeerPackageGroup.bottles ? (Color)Application.Current.Resources["Accent"] : (Color)Application.Current.Resources["Fg"];

            var packageFilter = ViewModel.FilterCollection.FirstOrDefault(f => f.type == BeerFilterType.Package);

            if (packageFilter == null)
                return;

            var targetOption = packageFilter.filterOptions.FirstOrDefault();

            targetOption?.optionTapped?.Execute(packageGroup);


        }

    }
}
