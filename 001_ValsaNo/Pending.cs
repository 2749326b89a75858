// Stands for the app's pages that come in with the pages step, until they do:
// the main page App shows and the dev tools page whose "ServerChanged" message the services listen to.
namespace ValsaNo.Views
{
    public partial class MainPage : Xamarin.Forms.MasterDetailPage { }
}

namespace ValsaNo.Views.Shared.Modals
{
    public partial class DevToolsPage : Xamarin.Forms.ContentPage { }
}
