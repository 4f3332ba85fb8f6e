using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// One source placed in a scene; only text sources are kept by the scan.
    /// </summary>
    public class OBSSceneItem
    {
        [JsonPropertyName("sourceName")]
        public required string SourceName { get; set; }

        [JsonPropertyName("inputKind")]
        public string? InputKind { get; set; }
    }
}
