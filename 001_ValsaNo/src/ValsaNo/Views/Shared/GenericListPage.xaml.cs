/*
 * Shows a titled list of GenericListItem entries and, when a selection Command is given, runs it
 * with the tapped item's source and can then close the page. The constructor or SetSelectionAction
 * attaches the tap handler. OnAppearing checks whether the page is on the modal stack, adds a
 * close button if so, and records that in isModal, which later decides how a tap closes the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.ViewModels;
using ValsaNo.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValsaNo.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericListPage : ZENVARIXContentPage
    {
        protected GenericListViewModel viewModel;
        protected Command itemTapped;
        protected bool autoDismiss;
        protected bool isModal;

        public GenericListPage(string pageTitle, IEnumerable<GenericListItem> listData, Command itemSelected = null, bool dismissOnTap = true)
        {
            InitializeComponent();
            // The same view model instance is kept in a field and set as the binding context.
            BindingContext = viewModel = new GenericListViewModel(pageTitle, listData);

            // With no command, no tap handler is attached, so tapping an item runs nothing.
            if (itemSelected != null)
            {
                itemTapped = itemSelected;
                autoDismiss = dismissOnTap;
                genericList.ItemTapped += GenericList_ItemTapped;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Tests Parent against the modal stack, so a page pushed modally inside a container
            // still counts; the isModal flag stops a second close button on later appearances.
            if (!isModal && (Navigation.ModalStack?.Contains(Parent) ?? false))
            {
                isModal = true;
                var closeModalButton = new ToolbarItem
                {
                    Command = new Command(() => dismissAsModal())
                };
                // Copies the application icon into page resources under a local key so the toolbar
                // item can refer to it as a dynamic resource.
                Resources["closePickerIcon"] = Application.Current.Resources["iconClose"];
                closeModalButton.SetDynamicResource(MenuItem.IconImageSourceProperty, "closePickerIcon");
                ToolbarItems.Add(closeModalButton);
            }
        }


        private async void GenericList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Check that the tapped item is a list item
            try
            {
                // A tapped item that is not a GenericListItem throws, and the catch below shows a
                // popup instead of running the command.
                GenericListItem selectedItem = e.Item as GenericListItem ?? throw new ArgumentException();
                selectedItem.IsSelected = true;
                //allow it to render the selection before continuing
                await Task.Delay(100);
                // The command gets the item's source object, not the list item wrapper.
                itemTapped?.Execute(selectedItem.source);

                //Are we dismissing the modal binding it to a view or as a thrown up window?
                if (autoDismiss)
                {
                    if (isModal)
                    {
                        dismissAsModal();
                        return;
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                }

            }
            catch (ArgumentException)
            {
                //If the cast fails, then the item can't be used so pop up an alert and stop
                await DisplayPopup("Something went wrong trying to select that item.");
            }
        }

        private async void dismissAsModal()
        {
            // On Android, popping waits 100 ms first; the count check skips popping when the modal
            // stack is empty.
            if (Device.RuntimePlatform == Device.Android)
            { await Task.Delay(100); }
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        public void SetSelectionAction(Command itemSelected, bool dismissOnTap = true)
        {
            // Subscribes only when no command was set before, so the handler is never attached
            // twice; passing null removes it.
            if(itemTapped == null && itemSelected != null)
            {
                genericList.ItemTapped += GenericList_ItemTapped;
            }
            else if(itemSelected == null)
            {
                genericList.ItemTapped -= GenericList_ItemTapped;
            }
            itemTapped = itemSelected;
            autoDismiss = dismissOnTap;
        }
    }
}
