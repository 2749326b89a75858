using System;
using System.Collections.Generic;

namespace ValsaNo.Models
{
    /// <summary>
    /// The events of one day, with the day's header texts
    /// </summary>
    public class GroupedEvent : List<Event>
    {
        public DateTime date { get; set; }
        public string dayString { get; set; }
        public string dateString { get; set; }

        public GroupedEvent(IEnumerable<Event> events) : base(events)
        {
        }
    }
}
