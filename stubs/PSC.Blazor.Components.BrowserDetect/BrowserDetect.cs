// Stand-in for the PSC.Blazor.Components.BrowserDetect package (no registry serves it): only the members this app uses.
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace PSC.Blazor.Components.BrowserDetect;

/// <summary>What the browser's user agent tells about the device.</summary>
public class BrowserInfo
{
    public bool IsAndroid { get; set; }
    public bool IsIPad { get; set; }
    public bool IsIPhone { get; set; }
    /// <summary>An iPad on iPadOS 13 or later reports a Macintosh user agent, but has a touch screen.</summary>
    public bool IsIPadPro { get; set; }

    public static BrowserInfo FromUserAgent(string userAgent, int maxTouchPoints) => new()
    {
        IsAndroid = userAgent.Contains("Android"),
        IsIPad = userAgent.Contains("iPad"),
        IsIPhone = userAgent.Contains("iPhone"),
        IsIPadPro = userAgent.Contains("Macintosh") && maxTouchPoints > 1
    };
}

/// <summary>Renders nothing; after its first render it reads the user agent and raises BrowserInfoChanged.</summary>
public class BrowserDetect : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; }
    [Parameter] public BrowserInfo BrowserInfo { get; set; }
    [Parameter] public EventCallback<BrowserInfo> BrowserInfoChanged { get; set; }

    private record Agent(string UserAgent, int MaxTouchPoints);

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            return;
        }
        await using var module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/PSC.Blazor.Components.BrowserDetect/browserDetect.js");
        var agent = await module.InvokeAsync<Agent>("browserInfo");
        BrowserInfo = BrowserInfo.FromUserAgent(agent.UserAgent, agent.MaxTouchPoints);
        await BrowserInfoChanged.InvokeAsync(BrowserInfo);
    }
}
