/*
 * Abstraction for writing text to the clipboard asynchronously, returning a ValueTask.
 */
namespace Landelin.Dashboard.Interfaces
{
    public interface IClipboardService
    {
        ValueTask WriteTextAsync(string text);
    }

}
