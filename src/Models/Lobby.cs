/*
 * One lobby or match as read from JSON, with each camelCase key mapped onto a property through
 * JsonPropertyName, so the C# names can differ from the wire names.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class Lobby
    {
        [JsonPropertyName("id")]
        public string? Id { get; set; }

        /// <summary>
        /// Value-type properties such as MatchId fall back to 0 or false when their key is absent,
        /// while string properties stay null.
        /// </summary>
        [JsonPropertyName("matchId")]
        public int MatchId { get; set; }

        [JsonPropertyName("appId")]
        public int AppId { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("numPlayers")]
        public int NumPlayers { get; set; }

        [JsonPropertyName("numSlots")]
        public int NumSlots { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// Full is read as its own key, not computed from NumPlayers and NumSlots, so the two can
        /// disagree if the JSON does.
        /// </summary>
        [JsonPropertyName("full")]
        public bool Full { get; set; }

        [JsonPropertyName("isLobby")]
        public bool IsLobby { get; set; }

        [JsonPropertyName("gameType")]
        public string? GameType { get; set; }

        [JsonPropertyName("gameTypeId")]
        public int GameTypeId { get; set; }

        [JsonPropertyName("leaderboard")]
        public string? Leaderboard { get; set; }

        [JsonPropertyName("location")]
        public string? Location { get; set; }

        [JsonPropertyName("mapSize")]
        public string? MapSize { get; set; }

        [JsonPropertyName("ranked")]
        public bool Ranked { get; set; }

        [JsonPropertyName("ratingTypeId")]
        public int RatingTypeId { get; set; }

        [JsonPropertyName("resources")]
        public string? Resources { get; set; }

        [JsonPropertyName("server")]
        public string? Server { get; set; }

        [JsonPropertyName("startingAge")]
        public string? StartingAge { get; set; }

        [JsonPropertyName("numSpectators")]
        public int NumSpectators { get; set; }

        [JsonPropertyName("opened")]
        public int Opened { get; set; }

        /// <summary>
        /// Players stays null when the key is missing or null, so callers must check it before
        /// iterating.
        /// </summary>
        [JsonPropertyName("players")]
        public List<LobbyPlayer>? Players { get; set; }
    }

}
