// Stand-in for the Sve.Blazor.InfiniteScroll package (no registry serves it): only the members this app uses.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Sve.Blazor.InfiniteScroll.Components;

/// <summary>
/// Renders its ChildContent and watches the element with id ObserverTargetId, which the caller renders inside it;
/// each time that element comes into view it calls ObservableTargetReached(true).
/// </summary>
public class InfiniteScroll : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; }
    [Parameter] public string ObserverTargetId { get; set; }
    [Parameter] public EventCallback<bool> ObservableTargetReached { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    private DotNetObjectReference<InfiniteScroll> _self;
    private IJSObjectReference _module;
    private IJSObjectReference _observer;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }
        _self = DotNetObjectReference.Create(this);
        _module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Sve.Blazor.InfiniteScroll/infiniteScroll.js");
        _observer = await _module.InvokeAsync<IJSObjectReference>("observe", _self, ObserverTargetId);
    }

    [JSInvokable]
    public Task OnTargetReached() => ObservableTargetReached.InvokeAsync(true);

    public async ValueTask DisposeAsync()
    {
        if (_observer != null)
        {
            await _observer.InvokeVoidAsync("disconnect");
            await _observer.DisposeAsync();
        }
        if (_module != null)
        {
            await _module.DisposeAsync();
        }
        _self?.Dispose();
    }
}
