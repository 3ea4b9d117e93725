/*
 * Extends the OidcClient Result with the returned data and the authorize state.
 */
using IdentityModel.OidcClient;

namespace DorneNo.Web.AuthenticationFlow
{
    public class AuthorizeResult : Result
    {
        public virtual string Data { get; set; }
        public virtual AuthorizeState State { get; set; }
    }
}
