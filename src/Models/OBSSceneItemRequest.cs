/*
 * Request envelope whose nullable Body is typed SceneItemRequestD; SceneItemRequestData carries
 * only a sceneName value.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSSceneItemRequest
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public SceneItemRequestD? Body { get; set; }
    }

    public class SceneItemRequestData
    {
        [JsonPropertyName("sceneName")]
        public string? SceneName { get; set; }
    }
}
