/*
 * Declares the parameters of a loading indicator: whether loading is active, whether it sits in a
 * list, its text, and replaceable content fragments.
 */
using Microsoft.AspNetCore.Components;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Shared.LoadingIndicator
{
    public partial class Loading : ComponentBase
    {
        [Parameter] public bool IsLoading { get; set; }
        [Parameter] public bool IsListItem { get; set; }

        [Parameter] public string LoadingText { get; set; } = AppResources.Loading___;


        [Parameter] public RenderFragment LoadingTemplate { get; set; }


        [Parameter] public RenderFragment ChildContent { get; set; }
    }
}
