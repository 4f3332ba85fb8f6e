/*
 * Passes one participant, which may be null, into the player info view.
 */
using Microsoft.AspNetCore.Components;
using Landelin.Dashboard.Models;

namespace Landelin.Dashboard.Components
{
    public partial class PlayerInfoComponent : ComponentBase
    {
        [Parameter]
        public Participant? Participant { get; set; }
    }
}
