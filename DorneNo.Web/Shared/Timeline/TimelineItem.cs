/*
 * Declares one timeline entry's parameters: date and year strings, a header fragment and body
 * content.
 */
using Microsoft.AspNetCore.Components;

namespace DorneNo.Web.Shared.Timeline;

public partial class TimelineItem : ComponentBase
{
    [Parameter] public string Datum { get; set; }
    [Parameter] public string Jaar { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public RenderFragment Header { get; set; }
}
