/*
 * Declares a timeline container that renders its child content, with a resource localizer injected
 * for its view.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared.Timeline
{
    public partial class Timeline : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Inject] private IStringLocalizer<AppResources> translator { get; set; }
    }
}
