/*
 * Pairs a field name with an OBS name; both may be null.
 */
namespace Landelin.Dashboard.Models
{
    public class OBSSceneMatch
    {
        public string? FieldName { get; set; }
        public string? OBSName { get; set; }
    }
}
