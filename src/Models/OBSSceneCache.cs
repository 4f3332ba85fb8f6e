/*
 * Plain holder for a scene name, with no JSON key mapping.
 */
namespace Landelin.Dashboard.Models
{
    public class OBSSceneCache
    {
        public required string Name { get; set; }
    }
}
