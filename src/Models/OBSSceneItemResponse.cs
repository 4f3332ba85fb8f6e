/*
 * Maps the JSON reply to a GetSceneItemList request: the op code and the d object, whose
 * responseData lists the sources placed in the scene.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// Reply to a GetSceneItemList request, read from the websocket.
    /// </summary>
    public class OBSSceneItemResponse
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        /// <summary>
        /// Body is required, so deserializing a reply without a d field throws instead of leaving
        /// Body null.
        /// </summary>
        [JsonPropertyName("d")]
        public required SceneItemResponseD Body { get; set; }
    }

    public class SceneItemResponseD
    {
        [JsonPropertyName("requestId")]
        public string? RequestId { get; set; }

        [JsonPropertyName("requestType")]
        public string? RequestType { get; set; }

        [JsonPropertyName("responseData")]
        public SceneItemResponseData? ResponseData { get; set; }
    }

    public class SceneItemResponseData
    {
        [JsonPropertyName("sceneItems")]
        public List<OBSSceneItem>? SceneItems { get; set; }
    }
}
