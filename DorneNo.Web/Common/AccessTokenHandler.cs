/*
 * Reads the store anew for every request, so a token saved or replaced later is used from the next
 * call on without rebuilding the HTTP clients.
 */
using DorneNo.Model.Security;

namespace DorneNo.Web.Common
{
    /// <summary>Sends the stored access token as a Bearer header with every API call.</summary>
    public class AccessTokenHandler : DelegatingHandler
    {
        private readonly ITokenStore _tokenStore;

        public AccessTokenHandler(ITokenStore tokenStore)
        {
            _tokenStore = tokenStore;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var accessToken = await _tokenStore.GetAsync("access_token");
            // Before sign-in the store answers null, and the request goes out with no
            // Authorization header.
            if (accessToken != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
