/*
 * Builds the web app's dependency container inside a bUnit context, which also supplies the JS
 * runtime and NavigationManager. Three things are checked: every [Inject] property of the app's
 * components resolves, API calls carry the configured address and the bearer token from
 * sessionStorage, and an address with nothing listening comes back as an error result. Configure
 * runs before any service is resolved.
 */
using System.Net.Http.Headers;
using System.Reflection;
using Bunit;
using System.Net;
using System.Net.Sockets;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Repositories;
using DorneNo.Tests.Support;
using DorneNo.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Xunit;

namespace DorneNo.Tests.Web;

/// <summary>
/// The container Program.ConfigureServices builds, with the API addresses of appsettings.json;
/// bUnit brings what the browser host would (IJSRuntime, NavigationManager).
/// </summary>
public class ProgramTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh context, which Dispose
    /// releases.
    /// </summary>
    private readonly BunitContext _context = new();

    public ProgramTests() => Configure(_context, "http://127.0.0.1:5080/");

    private static void Configure(BunitContext context, string dorneNoAddress)
    {
        // One configuration object is both registered in the container and passed to
        // ConfigureServices.
        var configuration = new WebAssemblyHostConfiguration();
        configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Api:DorneNo"] = dorneNoAddress,
            ["Api:MijnTvp"] = "http://127.0.0.1:5080/mijntvp/"
        });
        // The WebAssembly host registers IConfiguration itself.
        context.Services.AddSingleton<IConfiguration>(configuration);
        Program.ConfigureServices(context.Services, configuration);
    }

    public void Dispose() => _context.Dispose();

    [Fact]
    public void EveryServiceAPageOrComponentInjectsResolves()
    {
        // Reflection collects every non-abstract ComponentBase type and each of its instance
        // [Inject] properties, public or not. Every service type that fails to resolve is reported
        // as "Component: Service", so the failure message lists each gap.
        var unresolved = typeof(Program).Assembly.GetTypes()
            .Where(t => typeof(ComponentBase).IsAssignableFrom(t) && !t.IsAbstract)
            .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.IsDefined(typeof(InjectAttribute)))
                .Select(p => (Component: t.Name, Service: p.PropertyType)))
            .Where(i => _context.Services.GetService(i.Service) == null)
            .Select(i => $"{i.Component}: {i.Service}");

        Assert.Empty(unresolved);
    }

    [Fact]
    public async Task ApiCallsGoToTheConfiguredAddressWithTheStoredAccessTokenAsBearer()
    {
        AuthenticationHeaderValue authorization = null;
        // Keeps the Authorization header of the request and answers with an empty JSON array.
        var backend = new FakeApiHandler(request =>
        {
            authorization = request.Headers.Authorization;
            return FakeApiHandler.Json("[]");
        });
        // Replaces the innermost handler of every factory-made HttpClient with the fake. The app's
        // own delegating handlers still run, which is where the bearer header comes from.
        _context.Services.ConfigureAll<HttpClientFactoryOptions>(o => o.HttpMessageHandlerBuilderActions.Add(b => b.PrimaryHandler = backend));
        // The stored token is served through the mocked sessionStorage.getItem("access_token")
        // call.
        _context.JSInterop.Setup<string>("sessionStorage.getItem", "access_token").SetResult("token-1");

        await _context.Services.GetRequiredService<IDorneNoApi>().GetDivisions();

        Assert.StartsWith("http://127.0.0.1:5080/", Assert.Single(backend.Sent).Uri.ToString());
        Assert.Equal("Bearer token-1", authorization?.ToString());
    }

    [Fact]
    public async Task AnUnreachableBackendIsServerNotFound()
    {
        // Port 0 lets the system pick a free port. Stopping the listener at once leaves an address
        // where nothing is expected to answer.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var context = new BunitContext();
        Configure(context, $"http://127.0.0.1:{closedPort}/");
        // No token is stored, so the call goes out without one.
        context.JSInterop.Setup<string>("sessionStorage.getItem", "access_token").SetResult(null);
        var api = context.Services.GetRequiredService<IDorneNoApi>();
        // The cast to the concrete UserRepository gives access to FetchOnce.
        var repository = (UserRepository)context.Services.GetRequiredService<IUserRepository>();

        // FetchOnce must turn the failed connection into an error result with "Server not found"
        // and ErrorType.NotFound rather than throw.
        var result = await repository.FetchOnce(() => api.GetAuthentication());

        Assert.True(result.HasError);
        Assert.Equal("Server not found", result.ErrorMessage);
        Assert.Equal(ErrorType.NotFound, result.ErrorType);
    }
}
