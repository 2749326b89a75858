using System;
using ValsaNo.Views.Shared;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ValsaNo.Models;
using ValsaNo.Lib;
using ValsaNo.Helpers;

namespace ValsaNo.Views.Loyalty
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoyaltyRewardsPage : ZENVARIXLoyaltyContentPage<LoyaltyRewardsViewModel>
    {
		public LoyaltyRewardsPage()
        {
            try
            {
                InitializeComponent();
                listViewRewards.ItemTapped += ZENVARIXLoyaltyContentPage_ItemTapped;
                BackgroundColor = APIConstants.GetZENVARIXBackgorund;

                listViewRewards.ItemTemplate = new DataTemplate (() =>
                {
                    var categoryLabel = new Label { Style = (Style)Application.Current.Resources ["SectionHeaderTitle"] };
                    categoryLabel.SetBinding(Label.TextProperty, "category");

                    return new ViewCell
                    {
                        View = new StackLayout
                        {
                            Style = (Style)Application.Current.Resources ["ListGroupHeader"],
                            Children =
                            {
                                categoryLabel,
                                new BoxView { Style = (Style)Application.Current.Resources ["SectionHeaderUnderline"] }
                            }
                        }
                    };
                });

                if (iOSSettings.IphoneX)
                {
                    legalFooter.IsVisible = false;
                    iPhoneXfooterOffset.IsVisible = true;
                    legalFooterRow.Height = 35;
                }
            }
            catch(Exception e)
            {
                ZENVARIXExceptionHandler.HandleException(e);
                DisplayAlert(APIConstants.Msg_ZENVARIXTitle, APIConstants.Msg_GenericError, APIConstants.Ok);
            }

        }

        public LoyaltyRewardsPage(LoyaltyRewardsProductDetail productDetail): this()
        {
            try
            {
                ViewModel.ProductDetail = productDetail;
                ViewModel.ProductApplicableLocationsCommand.Execute(productDetail.ProductDetail);
            }
            catch (Exception e)
            {
                ZENVARIXExceptionHandler.HandleException(e);
                DisplayAlert(APIConstants.Msg_ZENVARIXTitle, APIConstants.Msg_GenericError, APIConstants.Ok);
            }
        }
        public async void OnEditProfileClicked(object o, EventArgs e)
        {
			RegisterPageLog();

            LoyaltyMain loyaltyMain = await ViewModel.GetLoyaltyMain();
            await Navigation.PushModalAsync(new LoyaltyRegistrationInputPage(loyaltyMain), false);
        }
    }
}
