using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// One player of a lobby from the lobby web service; only the profile id is read.
    /// </summary>
    public class LobbyPlayer
    {
        [JsonPropertyName("profileId")]
        public int ProfileId { get; set; }
    }
}
