/*
 * Lists events through an EventsViewModel that is given the list view itself. On iOS it installs
 * the view model's update command, which scrolls either the no-results pane or the list back to
 * its start. Tapping an event opens its detail page.
 */
using System;
using System.Runtime.CompilerServices;
using Syncfusion.SfNavigationDrawer.XForms;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace ValsaNo.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsPage : ZENVARIXLocationContentPage<EventsViewModel, Event, GroupedEvent>
    {
        public EventsPage()
        {
            this.InitializeComponent();
            // InitializeComponent must run first, since the view model receives the listViewEvents
            // field that it creates.
            BindingContext = new EventsViewModel(listViewEvents);
            this.locationDependentItem = "upcoming events";
            if (Device.RuntimePlatform == "iOS")
            {
                // scroll back to the top whenever the view is updated
                this.ViewModel.viewUpdatedCommand = new Command(() =>
                    {
                        // Item zero is indexed only in the non-empty branch, so an empty list
                        // scrolls the no-results pane instead.
                        if (this.ViewModel.listEmpty)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.noResultsPane.ScrollToAsync(0, 0, false);
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // ItemsSource is cast to IList to fetch its first item.
                                this.listViewEvents.ScrollTo(((System.Collections.IList)this.listViewEvents.ItemsSource)[0], ScrollToPosition.Start,
                                    false);
                            });
                        }
                    }
                );
            }
        }


        protected void listViewEvents_onItemSelected(object sender, ItemTappedEventArgs args)
        {
            try
            {
                // Taps on non-Event items throw here and the empty catch ignores them.
                var selectedItem = args.Item as Event ?? throw new ArgumentException();
                PresentPage(new EventDetailPage(new EventDetailViewModel(selectedItem)), false,
                    new ValsaNo.Models.HighlightableElementModel() {listItem = selectedItem});
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
