using System;

namespace ValsaNo.Models
{
    /// <summary>
    /// A store event; date is its day, startDate its start and duration its length (1 day less 1 second: all day)
    /// </summary>
    public class Event : SelectableListItem, ICollectionModel
    {
        public int eventId { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime date { get; set; }
        public DateTime startDate { get; set; }
        public TimeSpan duration { get; set; }

        public int id => eventId;
        public bool allDay => duration >= TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1));
        public string dateString => date.ToString("dddd, MMMM d");
        public string startTimeString => allDay ? "All Day" : startDate.ToString("h:mm tt");
    }
}
