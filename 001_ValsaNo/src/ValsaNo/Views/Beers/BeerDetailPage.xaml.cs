/*
 * Code-behind for a beer detail page bound to a BeerDetailViewModel, either passed in or created
 * fresh when the page opens without arguments. Only the parameterless path adds a close toolbar
 * item. On that path, if the view model has no Beer and App.currentNetworkState is false, it also
 * shows a popup whose callback dismisses the modal. Tasting-note and like/dislike taps check
 * UserAuthority.Current.IsLoggedIn first and offer LoginPage otherwise. OnAppearing and
 * OnDisappearing forward to the view model's OnStartup and OnDestroy.
 */
using System;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared.Modals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Beers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BeerDetailPage : ZENVARIXContentPage
	{
		BeerDetailViewModel viewModel;

		public BeerDetailPage (BeerDetailViewModel viewModel)
		{
			InitializeComponent ();
			setupLists();

            // The field and BindingContext share one view model, so the handlers below act on the
            // same object the XAML bindings read.
            BindingContext = this.viewModel = viewModel;
		}

		public BeerDetailPage()
		{
			InitializeComponent();
			setupLists();
			viewModel = new BeerDetailViewModel();
            BindingContext = viewModel;

            ToolbarItem closeButton = new ToolbarItem()
            {
                Command = new Command(() => dismissAsModal())
            };
            try
            {
                // If the application resources lack "iconClose", the indexer throws and the catch
                // binds the button's Text to the resource key "Close" instead of an icon.
                this.Resources["closePickerIcon"] = Application.Current.Resources["iconClose"];
                closeButton.SetDynamicResource(MenuItem.IconImageSourceProperty, "closePickerIcon");
            }
            catch
            { closeButton.SetDynamicResource(MenuItem.TextProperty, "Close"); }
            BeerDetailsPage.ToolbarItems.Add(closeButton);

            if(viewModel.Beer == null)
            {
                if (!App.currentNetworkState)
                {
                    // The popup is queued on the main thread rather than awaited, since a
                    // constructor cannot await.
                    Device.BeginInvokeOnMainThread(async () => {
                    await DisplayPopup("An internet connection is required to load a random beer.", () => dismissAsModal());
                    });
                }
            }
		}

		#region Tasting Notes
		protected void buttonTastingNotes_OnClicked(object sender, EventArgs eventArgs)
		{
		    if (UserAuthority.Current.IsLoggedIn)
		        PresentPage(new TastingNotesPage(viewModel.Beer), true, new HighlightableElementModel { buttons = new System.Collections.Generic.List<Button> { sender as Button } });
		    else
		        highlightElement(button: sender as Button, transition: new System.Collections.Generic.List<System.Threading.Tasks.Task> { PromptForLogin() });


		}

		Task PromptForLogin()
		{

			// The returned task completes once the popup is queued, not when the user answers, so
			// highlightElement's transition list waits only for the queueing.
			return Task.Run(() =>
			{
				Device.BeginInvokeOnMainThread (async () => {
				await DisplayPopup ("You must be signed in with your rewards account to view saved tasting notes.\n\n Sign in Now?", "NOT NOW", "SURE!", acceptCallback:() =>
					{
						PresentPage (new LoginPage (), true);
					});
				});
			});
		}
		#endregion

		#region Wish Lists
		protected async void dislikeBeer_Tapped(object sender, EventArgs e)
		{
            await ChangeRatingState(-1);
		}

		protected async void likeBeer_Tapped(object sender, EventArgs e)
		{
            await ChangeRatingState(1);
		}

		/// <summary>
		/// Dislike passes -1 and like passes 1; any exception from SetBeerRating becomes a generic
		/// popup.
		/// </summary>
		async Task ChangeRatingState(int rating)
		{
                if (UserAuthority.Current.IsLoggedIn)
				{
					try
					{
						await viewModel.SetBeerRating(rating);
					}
					catch
					{
						await DisplayPopup("Unable to set beer ratings at this time");
					}
				}
				else
				{
					await DisplayPopup("You must be signed in with your rewards account to save beer ratings\n\n Sign in Now?", "NOT NOW", "SURE!", acceptCallback: () =>
					{ PresentPage(new LoginPage(), true); });
				}
        }

        async void dismissAsModal()
        {
            // On Android this waits 100 ms before popping; the pop is skipped when the modal stack
            // is empty.
            if (Device.RuntimePlatform == "Android")
                await Task.Delay(100);
            
            if (Navigation.ModalStack.Count > 0)
                await Navigation.PopModalAsync();
        }
		#endregion

		#region LifeCycle
		protected override void OnAppearing ()
		{
            base.OnAppearing ();
            viewModel.OnStartup();
		}

		protected override void OnDisappearing ()
		{
			// OnDestroy runs before base.OnDisappearing, the reverse of the OnAppearing order.
			viewModel.OnDestroy ();
			base.OnDisappearing ();
		}
		#endregion
	}
}
