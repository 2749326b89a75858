/*
 * Shows one event's details and lets the user add that event to a device calendar. The constructor
 * renders the event description as HTML in a web view and adds dark-theme CSS unless the
 * light-theme setting is on. The calendar button handler first checks calendar permission and
 * requests it if needed. It then builds a calendar event from the view model's current event and
 * picks a path by the number of editable calendars: with one it adds the event directly, with
 * several it shows a picker, and with none it shows a message. The add work and the follow-up UI
 * action go to highlightElement together with the button's labels and frame.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValsaNo.Models;
using ValsaNo.ViewModels;
using ValsaNo.Views.Shared;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;

namespace ValsaNo.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailPage : ZENVARIXContentPage
    {
        /// <summary>
        /// The page's view model; calendarButton_Tapped reads CurrentEvent from it.
        /// </summary>
        EventDetailViewModel viewModel;
        public EventDetailPage(EventDetailViewModel viewModel)
        {
            InitializeComponent();
            // The preference defaults to false, so dark styling applies unless the light theme was
            // saved as true. The dark CSS forces light text on a transparent background in Roboto;
            // in light mode the empty string leaves the default page styling.
            string darkStyle = Preferences.Get(PreferenceKeySettings.LightTheme.ToString(), false, PreferenceKeyShareName.Settings.ToString()) ? "" : @"
                @font-face
                {
                    font-family: 'Roboto';
                    src: 'Roboto Light',url('Fonts/Roboto-Light.ttf') format('truetype');
                }

                html,body,p,span,h1,h2,h3,h4,h5,h6,b,i,ul,li
                {
                    color: #E3DDD1 !important;
                    background-color: transparent !important;
                    font-family: Roboto;
                }
            ";
            // The description is inserted as raw HTML, so any markup in it renders as markup. A
            // null CurrentEvent or description concatenates as an empty string, giving an empty
            // paragraph.
            HtmlWebViewSource descriptionSource = new HtmlWebViewSource
            {
                Html = @"
                    <html>
                        <head>
                            <meta name=""viewport"" content=""initial-scale=1.0"" />
                            <style type=""text/css"">
                                html,body
                                {
                                    background: transparent !important;
                                }

                                " + darkStyle + @"

                            </style>
                        </head>
                        <body>
                            <p>" + viewModel.CurrentEvent?.description + @"</p>
                        </body>
                    </html>"
            };
            // The field and the binding context get the same instance in one statement before the
            // web view source is assigned.
            BindingContext = this.viewModel = viewModel;
            webViewDescription.Source = descriptionSource;
        }

        /// <summary>
        /// Binds to a blank Event and sets no web view source, so the description area stays empty.
        /// </summary>
        public EventDetailPage()
        {
            InitializeComponent();
            Event currentEvent = new Event();
            viewModel = new EventDetailViewModel(currentEvent);
            BindingContext = viewModel;
        }

        /// <summary>
        /// An async void event handler, so exceptions thrown outside the inner try blocks are not
        /// observed by the caller.
        /// </summary>
        public async void calendarButton_Tapped(Object sender, EventArgs e)
        {
            Func<Task> transition = null;
            Action finalAction = null;
            Event ev = viewModel.CurrentEvent;
            var res = await CrossPermissions.Current.CheckPermissionStatusAsync<CalendarPermission>();
            if (res != PermissionStatus.Granted)
            {
               // The rationale result is not used; the request on the next line runs either way,
               // and its result replaces res.
               await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Calendar);
               res = await CrossPermissions.Current.RequestPermissionAsync<CalendarPermission>();
            }
            if (res == PermissionStatus.Granted)
            {
                // Only calendars that allow editing events are kept. Count() below re-runs this
                // filter over the materialized list each time it is called.
                var cals = new List<Plugin.Calendars.Abstractions.Calendar>(await CrossCalendars.Current.GetCalendarsAsync()).Where(c => c.CanEditEvents);
                var calendarEvent = new CalendarEvent
                {
                    Name = ev.title,
                    Location = "ZENVARIX " + App.currentStoreName,
                    AllDay = ev.duration == TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1)),
                    Start = ev.startDate,
                    End = ev.startDate.Add(ev.duration),
                    Reminders = new List<CalendarEventReminder>()
                                    {
                                        new CalendarEventReminder() { }
                                    }
                    
                };
                // With exactly one calendar, the add runs as the transition and any exception
                // message is captured in failure. finalAction reports success unless failure has
                // already been set when it runs.
                if(cals.Count() == 1)
                {
                    Plugin.Calendars.Abstractions.Calendar selectedCalendar = cals.FirstOrDefault();
                    string failure = null;
                    transition = async () =>
                    {
                        try
                        {
                            await CrossCalendars.Current.AddOrUpdateEventAsync(selectedCalendar, calendarEvent);
                        }
                        catch (Exception ex)
                        {
                            failure = ex.Message;
                        }
                    };
                    finalAction = () =>
                    {

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (failure == null)
                                await DisplayPopup("Event Added to Calendar!", 500);
                            else
                                await DisplayPopup("Unable to add events to the selected Calendar. \n " + failure);
                        });
                    };
                }
                else if(cals.Count() > 1)
                {
                    Command<Plugin.Calendars.Abstractions.Calendar> seletedCommand = null;
                    // Each picker item wraps the calendar together with its name and account name.
                    var calendarList = cals.Select(c=> new GenericListItem(c, c.Name, c.AccountName));
  
                    if (calendarList.Count() > 0)
                    {
                        // Runs when the user picks a calendar. It adds the event and then shows a
                        // success or error popup on the main thread.
                        seletedCommand = new Command<Plugin.Calendars.Abstractions.Calendar>
                                                    (async (cal) =>
                                                    {
                                                        try
                                                        {
                                                            await CrossCalendars.Current.AddOrUpdateEventAsync(cal, calendarEvent);
                                                            Device.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                await DisplayPopup("Event Added to Calendar!", 500);
                                                            });
                                                        }
                                                        catch(Exception ex)
                                                        {
                                                            Device.BeginInvokeOnMainThread(async () =>
                                                            {
                                                                await DisplayPopup("Unable to add events to the selected Calendar. \n " + ex.Message);
                                                            });
                                                        }
                                                    });

                        // With several calendars no transition is set, so nothing is added until
                        // the user picks from the presented list.
                        finalAction = () =>
                        {

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                PresentPage(new Views.Shared.GenericListPage("Select a Calendar", calendarList, seletedCommand, true), true, null);
                            });
                        };
                    }
                    else
                    {
                        finalAction = () =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayPopup("No editable calendars are avaialbe.");
                            });
                        };
                    }
                }
                else
                {
                    // No editable calendars exist.
                    finalAction = () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayPopup("No editable calendars are avaialbe.");
                        });
                    };
                }
                
            }
            else
            {
                // Permission was refused, so only a popup is shown.
                finalAction = () =>
                {
                    Device.BeginInvokeOnMainThread( async() => {
                        await DisplayPopup("Calendar Permission is required to add events.", "OK");
                    });
                };
            }

            // Only the single-calendar branch sets transition. Every other path gets an
            // already-completed task, so Task.Run below always receives a delegate.
            if(transition == null)
            {
                transition = () => Task.CompletedTask;
            }
            // Task.Run starts the transition on the thread pool right away, so the calendar add
            // runs while the highlight is handed the button's labels, frame and final callback.
            highlightElement(new HighlightableElementModel()
            {
                labels = new List<Label>() {
                    addToCalendarText,
                    addToCalendarIcon
                },
                frames = new List<Frame>()
                {
                    addtoCalendarButton
                },
                transitions = new List<Task>()
                {
                    Task.Run( transition)
                },
                callback = finalAction
            });

        }
    }
}
