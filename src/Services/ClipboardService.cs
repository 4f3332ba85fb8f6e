/*
 * Copies text to the browser clipboard through JavaScript interop.
 */
using Microsoft.JSInterop;
using Landelin.Dashboard.Interfaces;

namespace Landelin.Dashboard.Services
{
    public class ClipboardService : IClipboardService
    {
        private readonly IJSRuntime _jsRuntime;

        public ClipboardService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        public ValueTask WriteTextAsync(string text)
        {
            // Returns the interop task without awaiting it, so callers await it to see completion
            // or errors.
            return _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
        }
    }
}
