using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// The figures of one leaderboard type of a player; Type 3 is the one-versus-one rating.
    /// </summary>
    public class LandelinAoERating
    {
        [JsonPropertyName("type")]
        public int Type { get; set; }

        [JsonPropertyName("rank")]
        public int Rank { get; set; }

        [JsonPropertyName("rating")]
        public int Rating { get; set; }

        [JsonPropertyName("highestRating")]
        public int HighestRating { get; set; }

        [JsonPropertyName("games")]
        public int Games { get; set; }

        [JsonPropertyName("wins")]
        public int Wins { get; set; }

        [JsonPropertyName("losses")]
        public int Losses { get; set; }

        [JsonPropertyName("pct")]
        public double Pct { get; set; }
    }
}
