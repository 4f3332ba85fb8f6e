/*
 * Declares one required text parameter for a loading display.
 */
using Microsoft.AspNetCore.Components;

namespace Landelin.Dashboard.Components
{
    public partial class LoadingComponent : ComponentBase
    {
        [Parameter]
        public required string LoadingText { get; set; }
    }
}
