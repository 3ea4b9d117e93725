using IdentityModel.OidcClient;

namespace DorneNo.Web.AuthenticationFlow
{
    public class ServerDetourOidcClientOptions : OidcClientOptions
    {
        /// <summary>
        /// The server's address that receives the authorization code; the identity provider is
        /// told to send the browser there (redirect_uri), not back to this app.
        /// </summary>
        public string ServerRedirectUri { get; set; }

        /// <summary>
        /// The full address of the discovery document, which names the authorize and end-session
        /// endpoints.
        /// </summary>
        public string DiscoveryDocument { get; set; }
    }
}
