/*
 * Options for an authorize request: display mode, a timeout defaulting to 300 (5 * 60), and extra
 * parameters.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient.Browser;

namespace DorneNo.Web.AuthenticationFlow
{
    public class AuthorizeRequest
    {
        public DisplayMode DisplayMode { get; set; }
        public int Timeout { get; set; } = 5 * 60;
        public Parameters ExtraParameters = new();
    }
}
