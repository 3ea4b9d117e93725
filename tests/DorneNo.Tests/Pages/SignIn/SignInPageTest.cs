using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Bunit;
using Bunit.TestDoubles;
using DorneNo.Model.Api;
using DorneNo.Model.Security;
using DorneNo.Tests.Support;
using DorneNo.Web;
using DorneNo.Web.Common;
using DorneNo.Web.Pages.LoginPage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using PSC.Blazor.Components.BrowserDetect;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

/// <summary>
/// Renders the sign-in pages with Program's registrations against the stand-in. The tokens live in memory
/// instead of the browser's sessionStorage; the rest of JavaScript answers loosely.
/// </summary>
[Collection("stand-in")]
public abstract class SignInPageTest : IDisposable
{
    protected readonly StandInFixture StandIn;
    protected readonly BunitContext Context = new();
    protected readonly MemoryTokenStore Tokens = new();

    protected SignInPageTest(StandInFixture standIn)
    {
        StandIn = standIn;
        var configuration = new WebAssemblyHostConfiguration();
        configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Api:DorneNo"] = standIn.BaseUrl + "/",
            ["Api:MijnTvp"] = standIn.BaseUrl + "/mijntvp/",
            ["Oidc:Authority"] = standIn.BaseUrl,
            ["Oidc:ClientId"] = "dorneno-web",
            ["Oidc:RequestedScopes"] = "openid profile",
            ["Oidc:ServerRedirectUri"] = standIn.BaseUrl + "/signin-detour",
            ["Oidc:PostLogoutRedirectUri"] = "http://localhost/login",
            ["Oidc:DiscoveryDocument"] = standIn.BaseUrl + "/.well-known/openid-configuration",
            ["Partner:Name"] = "Dorne",
            ["Partner:HasDummyLoginEnabled"] = "false",
            ["Partner:HasMobileApp"] = "false",
            ["Partner:HasFeedbackPageEnabled"] = "true",
            ["HelpUrl"] = "/help.html",
            ["DisclaimerUrl"] = "/disclaimer.html"
        });
        Context.Services.AddSingleton<IConfiguration>(configuration);
        Program.ConfigureServices(Context.Services, configuration);
        Context.Services.AddSingleton<ITokenStore>(Tokens);
        Context.Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.AdditionalHandlers.Add(new AnswerAfterTheEventHandler())));
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        // BrowserDetect reads the user agent through its module into a private record.
        var agent = typeof(BrowserDetect).GetNestedType("Agent", BindingFlags.NonPublic);
        var module = Context.JSInterop.SetupModule("./_content/PSC.Blazor.Components.BrowserDetect/browserDetect.js");
        var handler = typeof(BunitJSInteropSetupExtensions).GetMethod("Setup", 1, new[] { typeof(BunitJSInterop), typeof(string), typeof(object[]) })
            .MakeGenericMethod(agent).Invoke(null, new object[] { module, "browserInfo", Array.Empty<object>() });
        handler.GetType().GetMethod("SetResult").Invoke(handler, new[] { Activator.CreateInstance(agent, "Mozilla/5.0 (X11; Linux x86_64)", 0) });
    }

    public void Dispose() => Context.Dispose();

    protected BunitNavigationManager Navigation => (BunitNavigationManager)Context.Services.GetRequiredService<NavigationManager>();

    protected AppState AppState => Context.Services.GetRequiredService<AppState>();

    /// <summary>Answers the app's API calls with the fake instead of the stand-in; set up before any service is asked for.</summary>
    protected FakeApiHandler AnswerWith(Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        var fake = new FakeApiHandler(answer);
        Context.Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = fake));
        return fake;
    }

    /// <summary>Signs in at the stand-in as the user (in the role) and fills the token store and AppState as StartPage does.</summary>
    protected async Task<IDorneNoApi> SignInAsync(string userId, string role = null)
    {
        var token = await StandIn.SignInAsync(userId, role);
        await Tokens.SetAsync("access_token", token);
        var api = StandIn.Api(token);
        AppState.SetCurrentUser(await api.GetAuthentication());
        return api;
    }

    /// <summary>
    /// The login button of /login{query}, the stand-in's sign-in page (the user's link) and the return to
    /// /login?code=...; answers where StartPage then sends the browser.
    /// </summary>
    protected async Task<string> SignInThroughStartPageAsync(string userId, string query = "")
    {
        Navigation.NavigateTo("/login" + query);
        var page = Context.Render<StartPage>();
        await page.WaitForElement("#login-button").ClickAsync(new());
        var authorize = Navigation.History.First().Uri;

        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var signInPage = await browser.GetStringAsync(authorize);
        var link = Regex.Match(signInPage, $"id=\"{userId}\" href=\"([^\"]+)\"").Groups[1].Value;
        var detour = await browser.GetAsync(WebUtility.HtmlDecode(link));
        // The server sends the browser back to the app (here bUnit's address), which loads anew.
        Navigation.NavigateTo("http://localhost/login" + detour.Headers.Location.Query);
        Context.Render<StartPage>();
        await Until(() => !Navigation.Uri.Contains("/login"));
        return Navigation.Uri;
    }

    protected static Task Until(Func<bool> condition) => Until(() => Task.FromResult(condition()));

    protected static async Task Until(Func<Task<bool>> condition)
    {
        for (var i = 0; i < 100 && !await condition(); i++)
        {
            await Task.Delay(50);
        }
        Assert.True(await condition());
    }

    /// <summary>
    /// Hands each answer back through the renderer's queue, as in the browser, where an answer never arrives within the
    /// event that asked for it. On a loaded machine the in-process stand-in can answer before the page awaits its call;
    /// the page then skips the render it shows while loading, and a tab part that draws only when created (as the
    /// care dossiers' parameter graphs do) is kept instead of created anew.
    /// </summary>
    private sealed class AnswerAfterTheEventHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            await Task.Yield();
            return response;
        }
    }

    protected sealed class MemoryTokenStore : ITokenStore
    {
        private readonly Dictionary<string, string> _values = new();

        public Task<string> GetAsync(string key) => Task.FromResult(_values.GetValueOrDefault(key));

        public Task SetAsync(string key, string value)
        {
            _values[key] = value;
            return Task.CompletedTask;
        }

        public Task UpdateAsync(string key, string newValue, string oldValue) => SetAsync(key, newValue);
    }
}
