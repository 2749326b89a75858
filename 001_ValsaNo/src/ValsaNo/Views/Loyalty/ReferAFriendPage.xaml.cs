/*
 * Code-behind for a Refer-A-Friend page that binds a ReferAFriendViewModel and passes the
 * send-invite click to it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ValsaNo.ViewModels;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferAFriendPage : ZENVARIXLoyaltyContentPage<ReferAFriendViewModel>
    {
        ReferAFriendViewModel viewModel { get; set; }

        public ReferAFriendPage()
        {
            InitializeComponent();
            // The same instance serves as the binding context and receives SendInvite, so the
            // page's bindings and the click share state.
            BindingContext = viewModel = new ReferAFriendViewModel();

            loyaltyDependentItem = "and participate in the Refer-A-Friend program";
        }

        public async void buttonSendInvite_Clicked(object sender, EventArgs e)
        {
            await viewModel.SendInvite();
        }
    }
}
