/*
 * Request envelope whose nullable Body is typed SetInputRequestD; SetInputRequestData pairs an
 * input name with settings that hold only a text value, and every field here is nullable.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSInputRequest
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public SetInputRequestD? Body { get; set; }
    }

    public class SetInputRequestData
    {
        [JsonPropertyName("inputName")]
        public string? InputName { get; set; }

        [JsonPropertyName("inputSettings")]
        public SetInputRequestDataSettings? InputSettings { get; set; }
    }

    public class SetInputRequestDataSettings
    {
        [JsonPropertyName("text")]
        public string? Text { get; set; }
    }
}
