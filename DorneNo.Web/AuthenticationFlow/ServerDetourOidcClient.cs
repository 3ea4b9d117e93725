using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using DorneNo.Model.Security;

namespace DorneNo.Web.AuthenticationFlow
{
    /// <summary>
    /// Signs in with the authorization code taking a detour through the server: the identity
    /// provider sends the code to ServerRedirectUri, the server sends the browser on to
    /// /login?code=..., and the app gets its tokens from the API. So this client only sends the
    /// browser to the authorize and end-session endpoints; it never exchanges a code itself.
    /// </summary>
    public class ServerDetourOidcClient : OidcClient
    {
        private readonly ServerDetourOidcClientOptions _options;
        private readonly ITokenStore _tokenStore;

        public ServerDetourOidcClient(ServerDetourOidcClientOptions options, ITokenStore tokenStore) : base(options)
        {
            _options = options;
            _tokenStore = tokenStore;
        }

        /// <summary>
        /// Sends the browser to the authorize endpoint. The extra parameters (an encoded string)
        /// reach the server as the query parameter "extra". The result only tells whether the
        /// browser could be sent; it carries no tokens.
        /// </summary>
        public async Task<LoginResult> LoginAsync(LoginRequest request = null, string extraParameters = null)
        {
            request ??= new LoginRequest();
            var authorizeRequest = new AuthorizeRequest
            {
                DisplayMode = request.BrowserDisplayMode,
                Timeout = request.BrowserTimeout
            };
            authorizeRequest.ExtraParameters.AddOptional("extra", extraParameters);

            var result = await AuthorizeAsync(authorizeRequest);
            return result.IsError ? new LoginResult(result.Error, result.ErrorDescription) : new LoginResult();
        }

        /// <summary>
        /// Forgets the tokens and sends the browser to the end-session endpoint, which leads back
        /// to PostLogoutRedirectUri.
        /// </summary>
        public override async Task<LogoutResult> LogoutAsync(LogoutRequest request = null, CancellationToken cancellationToken = default)
        {
            request ??= new LogoutRequest();
            var disco = await GetDiscoveryDocumentAsync();
            if (disco.IsError)
            {
                return new LogoutResult { Error = disco.ErrorType.ToString(), ErrorDescription = disco.Error };
            }

            foreach (var key in new[] { "access_token", "refresh_token", "expires_in" })
            {
                await _tokenStore.SetAsync(key, null);
            }

            var endSessionUrl = new RequestUrl(disco.EndSessionEndpoint).CreateEndSessionUrl(
                idTokenHint: request.IdTokenHint,
                postLogoutRedirectUri: Options.PostLogoutRedirectUri,
                state: request.State);
            var browserResult = await Options.Browser.InvokeAsync(new BrowserOptions(endSessionUrl, Options.PostLogoutRedirectUri)
            {
                DisplayMode = request.BrowserDisplayMode,
                Timeout = TimeSpan.FromSeconds(request.BrowserTimeout)
            }, cancellationToken);
            return new LogoutResult { Response = browserResult.Response, Error = browserResult.Error, ErrorDescription = browserResult.ErrorDescription };
        }

        private async Task<AuthorizeResult> AuthorizeAsync(AuthorizeRequest request)
        {
            var disco = await GetDiscoveryDocumentAsync();
            if (disco.IsError)
            {
                return new AuthorizeResult { Error = disco.ErrorType.ToString(), ErrorDescription = disco.Error };
            }

            var state = new AuthorizeState
            {
                State = CryptoRandom.CreateUniqueId(Options.StateLength),
                RedirectUri = _options.ServerRedirectUri
            };
            state.StartUrl = new RequestUrl(disco.AuthorizeEndpoint).CreateAuthorizeUrl(
                clientId: Options.ClientId,
                responseType: OidcConstants.ResponseTypes.Code,
                scope: Options.Scope,
                redirectUri: state.RedirectUri,
                state: state.State,
                extra: request.ExtraParameters);

            var browserResult = await Options.Browser.InvokeAsync(new BrowserOptions(state.StartUrl, state.RedirectUri)
            {
                DisplayMode = request.DisplayMode,
                Timeout = TimeSpan.FromSeconds(request.Timeout)
            });
            return new AuthorizeResult { State = state, Data = browserResult.Response, Error = browserResult.Error, ErrorDescription = browserResult.ErrorDescription };
        }

        private async Task<DiscoveryDocumentResponse> GetDiscoveryDocumentAsync()
        {
            using var httpClient = new HttpClient();
            return await httpClient.GetDiscoveryDocumentAsync(_options.DiscoveryDocument);
        }
    }
}
