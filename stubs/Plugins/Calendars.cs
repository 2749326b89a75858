// Stand-in for Plugin.Calendars: the device's calendars, kept in memory; seeded with one writable calendar.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars.Abstractions;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
        public string AccountName { get; set; }
        public string ExternalID { get; set; }
        public bool CanEditEvents { get; set; } = true;
    }

    public class CalendarEventReminder { }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public string Location { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public IList<CalendarEventReminder> Reminders { get; set; }
        public string ExternalID { get; set; }
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task AddOrUpdateCalendarAsync(Calendar calendar);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
        Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
    }
}

namespace Plugin.Calendars
{
    public static class CrossCalendars
    {
        // A host or test may put a fresh CalendarsImplementation here.
        public static ICalendars Current { get; set; } = new CalendarsImplementation();
    }

    public class CalendarsImplementation : ICalendars
    {
        readonly List<Calendar> calendars = new List<Calendar>();
        readonly Dictionary<string, List<CalendarEvent>> events = new Dictionary<string, List<CalendarEvent>>();

        public CalendarsImplementation() => AddOrUpdateCalendarAsync(new Calendar { Name = "Calendar", AccountName = "Phone" });

        List<CalendarEvent> EventsOf(Calendar calendar) =>
            calendar?.ExternalID != null && events.TryGetValue(calendar.ExternalID, out var list) ? list : throw new ArgumentException("Unknown calendar", nameof(calendar));

        public Task<IList<Calendar>> GetCalendarsAsync() { lock (events) return Task.FromResult<IList<Calendar>>(calendars.ToList()); }

        public Task AddOrUpdateCalendarAsync(Calendar calendar)
        {
            lock (events)
            {
                // A calendar whose ExternalID is already known is left as stored, so changed
                // fields are not written, whereas Plugin.Calendars updates the existing calendar.
                if (calendar.ExternalID == null || !events.ContainsKey(calendar.ExternalID))
                {
                    calendar.ExternalID = calendar.ExternalID ?? Guid.NewGuid().ToString("N");
                    calendars.Add(calendar);
                    events[calendar.ExternalID] = new List<CalendarEvent>();
                }
            }
            return Task.CompletedTask;
        }

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (events)
            {
                var list = EventsOf(calendar);
                if (!calendar.CanEditEvents) throw new UnauthorizedAccessException($"Calendar {calendar.Name} is read-only");
                if (calendarEvent.End < calendarEvent.Start) throw new ArgumentException("End time may not precede start time", nameof(calendarEvent));
                list.RemoveAll(e => calendarEvent.ExternalID != null && e.ExternalID == calendarEvent.ExternalID);
                calendarEvent.ExternalID = calendarEvent.ExternalID ?? Guid.NewGuid().ToString("N");
                list.Add(calendarEvent);
            }
            Console.WriteLine($"[Calendars] {calendar.Name}: {calendarEvent.Name} {calendarEvent.Start:g}-{calendarEvent.End:g}");
            return Task.CompletedTask;
        }

        public Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
        {
            lock (events) return Task.FromResult<IList<CalendarEvent>>(EventsOf(calendar).Where(e => e.End >= start && e.Start <= end).ToList());
        }
    }
}
