/*
 * Outgoing message in the op/d envelope used by obs-websocket: Op selects the message kind, and
 * the required Body carries the protocol version, the RPC version and an optional authentication
 * value.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSAuthenticationRequest
    {
        [JsonPropertyName("op")]
        public int Op { get; set; }

        [JsonPropertyName("d")]
        public required AuthenticationRequestD Body { get; set; }
    }

    public class AuthenticationRequestD
    {
        [JsonPropertyName("obsWebSocketVersion")]
        public required string ObsWebSocketVersion { get; set; }

        [JsonPropertyName("rpcVersion")]
        public int RpcVersion { get; set; }

        [JsonPropertyName("authentication")]
        public Authentication? Authentication { get; set; }
    }
}
