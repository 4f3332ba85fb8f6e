using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// A player as the Elo service returns it. Id is the profile id the participants use, and
    /// Ratings holds one entry per leaderboard type.
    /// </summary>
    public class LandelinAoEPlayer
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("profileId")]
        public string? ProfileId { get; set; }

        [JsonPropertyName("image")]
        public string? Image { get; set; }

        [JsonPropertyName("ratings")]
        public List<LandelinAoERating>? Ratings { get; set; }
    }
}
