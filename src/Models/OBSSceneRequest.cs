/*
 * Request envelope whose body must set both requestType and requestId, because both are required
 * members; the matching response model reads an id back under the same requestId key.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSSceneRequest
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public required SceneRequestD Body { get; set; }
    }

    public class SceneRequestD
    {
        [JsonPropertyName("requestType")]
        public required string RequestType { get; set; }

        [JsonPropertyName("requestId")]
        public required string RequestId { get; set; }
    }
}
