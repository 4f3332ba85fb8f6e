namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// Event subscription mask sent with Identify; NotSet subscribes to no events.
    /// </summary>
    public enum OBSEventSubscription
    {
        NotSet = 0
    }
}
