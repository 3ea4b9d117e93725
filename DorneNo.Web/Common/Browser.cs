using IdentityModel.OidcClient.Browser;
using Microsoft.AspNetCore.Components;

namespace DorneNo.Web.Common
{
    /// <summary>
    /// Sends the whole page to the start url (a full load, so the app is left). The answer arrives
    /// as a new load of the app, never as the result of this call, which reports only that the
    /// browser was sent.
    /// </summary>
    public class Browser : IBrowser
    {
        private readonly NavigationManager _navigation;

        public Browser(NavigationManager navigation)
        {
            _navigation = navigation;
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            _navigation.NavigateTo(options.StartUrl, forceLoad: true);
            return Task.FromResult(new BrowserResult { ResultType = BrowserResultType.Success });
        }
    }
}
