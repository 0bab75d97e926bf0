// Stand-in for Plugin.Calendars (CClarke.Plugin.Calendars): not the real library; calendars and events kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.Calendars.Abstractions
{
    public class Calendar
    {
        public string Name { get; set; }
    }

    public class CalendarEvent
    {
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
    }

    public interface ICalendars
    {
        Task<IList<Calendar>> GetCalendarsAsync();
        Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end);
        Task AddOrUpdateCalendarAsync(Calendar calendar);
        Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent);
        Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent);
    }
}

namespace Plugin.Calendars
{
    using Plugin.Calendars.Abstractions;

    public class CalendarsStandIn : ICalendars
    {
        /// <summary>
        /// Calendars are matched by object reference, so only the same Calendar instance given to
        /// AddOrUpdateCalendarAsync finds its events, while the plugin matches calendars by their
        /// ExternalID.
        /// </summary>
        readonly Dictionary<Calendar, List<CalendarEvent>> store = new Dictionary<Calendar, List<CalendarEvent>>();

        List<CalendarEvent> EventsOf(Calendar calendar)
        {
            if (calendar == null) throw new ArgumentNullException(nameof(calendar));
            if (!store.TryGetValue(calendar, out var list)) throw new ArgumentException("Unknown calendar", nameof(calendar));
            return list;
        }

        /// <summary>
        /// Starts empty, so the phone's own calendars are never listed.
        /// </summary>
        public Task<IList<Calendar>> GetCalendarsAsync()
        {
            lock (store) return Task.FromResult<IList<Calendar>>(store.Keys.ToList());
        }

        public async Task<IList<CalendarEvent>> GetEventsAsync(Calendar calendar, DateTime start, DateTime end)
        {
            await Task.Yield(); // as on a phone, the calendar query answers after the caller's current turn
            lock (store)
                return EventsOf(calendar).Where(e => e.Start <= end && e.End >= start).ToList();
        }

        public Task AddOrUpdateCalendarAsync(Calendar calendar)
        {
            if (calendar == null) throw new ArgumentNullException(nameof(calendar));
            lock (store) if (!store.ContainsKey(calendar)) store[calendar] = new List<CalendarEvent>();
            return Task.CompletedTask;
        }

        public Task AddOrUpdateEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            if (calendarEvent == null) throw new ArgumentNullException(nameof(calendarEvent));
            lock (store)
            {
                var list = EventsOf(calendar);
                if (!list.Contains(calendarEvent)) list.Add(calendarEvent); // an existing one is updated in place by reference
            }
            return Task.CompletedTask;
        }

        public Task<bool> DeleteEventAsync(Calendar calendar, CalendarEvent calendarEvent)
        {
            lock (store) return Task.FromResult(EventsOf(calendar).Remove(calendarEvent));
        }
    }

    public static class CrossCalendars
    {
        public static ICalendars Current { get; } = new CalendarsStandIn();
    }
}
