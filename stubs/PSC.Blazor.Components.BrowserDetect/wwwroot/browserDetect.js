// Stand-in for the PSC.Blazor.Components.BrowserDetect package: what the browser tells about itself.
export function browserInfo() {
    return { userAgent: navigator.userAgent, maxTouchPoints: navigator.maxTouchPoints || 0 };
}
