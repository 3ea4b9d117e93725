using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DorneNo.Model.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.WebUtilities;
using Refit;
using Xunit;

namespace DorneNo.Tests.Support;

[CollectionDefinition("stand-in")]
public class StandInCollection : ICollectionFixture<StandInFixture>
{
}

/// <summary>
/// Runs the stand-in backend (stubs/DorneNoApi) in this process on a free loopback port, and signs in as its
/// seeded users (patient, doctor, multirole, unknown; administrators admin and admins) the way the browser does.
/// The store is shared by every test of the "stand-in" collection.
/// </summary>
public sealed class StandInFixture : IAsyncLifetime
{
    private WebApplication _app;

    public string BaseUrl { get; private set; }

    public async Task InitializeAsync()
    {
        _app = await DorneNoApi.Program.StartAsync("http://127.0.0.1:0");
        BaseUrl = _app.Urls.First();
    }

    public async Task DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>
    /// Opens the authorize page (as an administrator when a division is given), follows the user's link through the
    /// server detour, trades the code with GetToken, then exchanges the role or the division. Returns the bearer token.
    /// </summary>
    public async Task<string> SignInAsync(string userId, string role = null, string division = null)
    {
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var extra = division == null ? "" : "&extra=" + WebEncoders.Base64UrlEncode(Encoding.ASCII.GetBytes("asAdmin:true"));
        var page = await browser.GetStringAsync($"{BaseUrl}/connect/authorize?client_id=dorneno-web&response_type=code&scope=openid&state=1"
            + $"&redirect_uri={Uri.EscapeDataString(BaseUrl + "/signin-detour")}{extra}");
        var link = Regex.Match(page, $"id=\"{userId}\" href=\"([^\"]+)\"").Groups[1].Value;
        var detour = await browser.GetAsync(WebUtility.HtmlDecode(link));
        var query = HttpUtility.ParseQueryString(detour.Headers.Location.Query);
        var token = await Api(null).GetToken(query["code"], query["is_admin"] == "true");
        if (role != null)
        {
            token = await Api(token.AccessToken).GetRoleExchange(role);
        }
        if (division != null)
        {
            token = await Api(token.AccessToken).GetDivisionExchange(division);
        }
        return token.AccessToken;
    }

    public IDorneNoApi Api(string token) => Client<IDorneNoApi>(token, "/");

    public IMijnTvpApi MijnTvpApi(string token) => Client<IMijnTvpApi>(token, "/mijntvp/");

    private T Client<T>(string token, string path)
        => RestService.For<T>(new HttpClient(new BearerHandler(token)) { BaseAddress = new Uri(BaseUrl + path) });

    private sealed class BearerHandler : DelegatingHandler
    {
        private readonly string _token;

        public BearerHandler(string token) : base(new HttpClientHandler())
        {
            _token = token;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_token != null)
            {
                request.Headers.Authorization = new("Bearer", _token);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
