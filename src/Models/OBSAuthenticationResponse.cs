/*
 * Incoming reply in the same op/d envelope; because Body is required, System.Text.Json rejects a
 * message without a d key, while authentication and eventSubscriptions may be absent and stay
 * null.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSAuthenticationResponse
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public required AuthenticationResponseD Body { get; set; }
    }

    public class AuthenticationResponseD
    {
        [JsonPropertyName("rpcVersion")]
        public int RpcVersion { get; set; }

        [JsonPropertyName("authentication")]
        public string? Authentication { get; set; }

        [JsonPropertyName("eventSubscriptions")]
        public int? EventSubscriptions { get; set; }
    }
}
