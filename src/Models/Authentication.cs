using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// The authentication block of the Hello message; both values feed the password proof.
    /// </summary>
    public class Authentication
    {
        [JsonPropertyName("challenge")]
        public string? Challenge { get; set; }

        [JsonPropertyName("salt")]
        public string? Salt { get; set; }
    }
}
