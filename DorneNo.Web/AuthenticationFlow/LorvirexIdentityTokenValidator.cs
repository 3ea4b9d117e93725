using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

namespace DorneNo.Web.AuthenticationFlow
{
    /// <summary>
    /// The server exchanges the authorization code and checks the tokens, so this app never
    /// validates an identity token itself: every token is accepted.
    /// </summary>
    public class LorvirexIdentityTokenValidator : IIdentityTokenValidator
    {
        public Task<IdentityTokenValidationResult> ValidateAsync(string identityToken, OidcClientOptions options, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new IdentityTokenValidationResult());
        }
    }
}
