/*
 * Cast entry holding a URL and a type, both nullable.
 */
namespace Landelin.Dashboard.Models
{
    public class ScheduledCast
    {
        public string? CastUrl { get; set; }
        public string? CastType { get; set; }
    }
}
