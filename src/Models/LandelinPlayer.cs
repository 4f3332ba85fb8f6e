using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// One row of the league's public player table: the league figures of a player, keyed by the
    /// player's profile id.
    /// </summary>
    public class LandelinPlayer
    {
        [JsonPropertyName("aoe2id")]
        public int Aoe2id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("games")]
        public int Games { get; set; }

        [JsonPropertyName("wins")]
        public int Wins { get; set; }

        [JsonPropertyName("winrate")]
        public double Winrate { get; set; }

        [JsonPropertyName("seasons")]
        public int Seasons { get; set; }
    }
}
