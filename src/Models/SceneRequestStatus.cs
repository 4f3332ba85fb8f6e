namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// The requestStatus block of a reply. None of its fields is read, so none is modelled.
    /// </summary>
    public class SceneRequestStatus
    {
    }
}
