/*
 * Refit interface with one GET on the Calendar v3 events endpoint, filling the calendar id, key
 * and timeMin from its arguments.
 */
using System.Threading.Tasks;

using Refit;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Interfaces;

public interface IGoogleCalendarClient
{
    [Get("/calendar/v3/calendars/{calendarId}/events?key={key}&timeMin={timeMin}")]
    Task<GoogleCalendarEvent> GetGoogleCalendar(string calendarId, string key, string timeMin);
}
