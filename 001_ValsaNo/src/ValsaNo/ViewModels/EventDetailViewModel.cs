/*
 * Wraps one event, which may be null, for the event detail view under a fixed title.
 */
using ValsaNo.Models;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;


namespace ValsaNo.ViewModels
{
    public class EventDetailViewModel : BaseViewModel
    {
        public Event CurrentEvent { get; set; }
        
        public EventDetailViewModel(Event currentEvent = null)
        {
            CurrentEvent = currentEvent;
            Title = "Event Details";
        }
    }
}
