/*
 * Match between two named players in a league at a set time; Casts starts empty rather than null.
 */
namespace Landelin.Dashboard.Models
{
    public class ScheduledMatch
    {
        public string? League { get; set; }
        public string? Player1 { get; set; }
        public string? Player2 { get; set; }
        public DateTime MatchDateTime { get; set; }

        public List<ScheduledCast> Casts { get; set; } = [];
    }
}
