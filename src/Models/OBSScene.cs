/*
 * Scene entry mapping sceneIndex to Index and the required sceneName to Name.
 */
using System.Text.Json.Serialization;

namespace Landelin.Dashboard.Models
{
    public class OBSScene
    {
        [JsonPropertyName("sceneIndex")]
        public int Index { get; set; }

        [JsonPropertyName("sceneName")]
        public required string Name { get; set; }
    }
}
