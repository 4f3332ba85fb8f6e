using Microsoft.AspNetCore.Components;

namespace Landelin.Dashboard.Components
{
    public partial class FAQComponent : ComponentBase
    {

    }
}
