/*
 * Classes that mirror a calendar event list read from JSON: the root has a summary, a kind and a
 * list of items, and each item has a summary, an id, a kind, a description and a start holding a
 * date-time and a time zone.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class GoogleCalendarEvent
    {
        [JsonPropertyName("summary")]
        public string Summary { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }


        [JsonPropertyName("items")]
        public List<GoogleCalendarItem> Items { get; set; }
    }

    public class GoogleCalendarItem
    {
        [JsonPropertyName("summary")]
        public string Summary { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("kind")]
        public string Kind { get; set; }

        [JsonPropertyName("description")]
        public string Description { get; set; }

        [JsonPropertyName("start")]
        public GoogleCalendarItemStart Start { get; set; }

    }

    public class GoogleCalendarItemStart
    {
        /// <summary>
        /// Only the dateTime key is mapped, so a start object without it leaves DateTime at
        /// default(DateTime).
        /// </summary>
        [JsonPropertyName("dateTime")]
        public DateTime DateTime { get; set; }

        [JsonPropertyName("timeZone")]
        public string TimeZone { get; set; }
    }
}
