using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// Body of a SetInputSettings request; RequestData names the input and its new text.
    /// </summary>
    public class SetInputRequestD
    {
        [JsonPropertyName("requestType")]
        public string? RequestType { get; set; }

        [JsonPropertyName("requestId")]
        public string? RequestId { get; set; }

        [JsonPropertyName("requestData")]
        public SetInputRequestData? RequestData { get; set; }
    }
}
