namespace Landelin.Dashboard.Models
{
    /// <summary>
    /// The op codes of the websocket protocol's messages.
    /// </summary>
    public enum OBSOperand
    {
        Hello = 0,
        Identify = 1,
        Identified = 2,
        Request = 6,
        RequestResponse = 7
    }
}
