using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// Body of a GetSceneItemList request; RequestData names the scene.
    /// </summary>
    public class SceneItemRequestD
    {
        [JsonPropertyName("requestType")]
        public string? RequestType { get; set; }

        [JsonPropertyName("requestId")]
        public string? RequestId { get; set; }

        [JsonPropertyName("requestData")]
        public SceneItemRequestData? RequestData { get; set; }
    }
}
