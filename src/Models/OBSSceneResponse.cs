/*
 * Reply envelope for a request: Body is required, but its request id, status, type and data are
 * all nullable.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSSceneResponse
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public required SceneResponseD Body { get; set; }
    }

    public class SceneResponseD
    {
        [JsonPropertyName("requestId")]
        public string? RequestId { get; set; }

        [JsonPropertyName("requestStatus")]
        public SceneRequestStatus? RequestStatus { get; set; }

        [JsonPropertyName("requestType")]
        public string? RequestType { get; set; }

        /// <summary>
        /// A reply missing responseData or scenes deserialises with nulls here, so callers must
        /// check both ResponseData and Scenes before reading the scene list.
        /// </summary>
        [JsonPropertyName("responseData")]
        public SceneResponseData? ResponseData { get; set; }
    }

    public class SceneResponseData
    {
        [JsonPropertyName("scenes")]
        public List<OBSScene>? Scenes { get; set; }
    }
}
