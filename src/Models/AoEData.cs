/*
 * Holds one player's rating, rank and match counts as nullable ints, so missing values stay null,
 * while the win rate MatchesWr is a non-nullable double.
 */
namespace Landelin.Dashboard.Models
{
    public class AoEData
    {
        public int? Id { get; set; }
        public string SteamId { get; set; }
        public int? Rating { get; set; }
        public int? HighestRating { get; set; }
        public int? Rank { get; set; }
        public int? Matches { get; set; }
        public int? MatchesWon { get; set; }
        public int? MatchesLost { get; set; }
        public double MatchesWr { get; set; }
    }
}
