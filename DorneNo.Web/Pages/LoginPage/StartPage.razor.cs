/*
 * Handles the /login page of a Blazor WebAssembly app. It renders the login screen once browser
 * detection reports its info, and it completes sign-in from query parameters when the user
 * returns. On load, OnInitializedAsync reads partner settings from configuration. It then signs in
 * with a temporary token, exchanges an authorization code through the API, or just records whether
 * the admin role was requested. The login button builds an OIDC client on AppState and starts the
 * redirect; on return, ProcessUser or ProcessTempLogin settle a role, call LoginAsRole to exchange
 * tokens for it, and navigate to the home, role-selection, patient-selection or no-data page. Each
 * token response this page receives passes through UpdateTokens, which writes the token store and
 * schedules a browser redirect back to login when the token expires.
 */
namespace DorneNo.Web.Pages.LoginPage;

using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Security;
using DorneNo.Web.AuthenticationFlow;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;
using PSC.Blazor.Components.BrowserDetect;
using System;
using TokenResponse = DorneNo.Model.TokenResponse;

[Layout(typeof(EmptyLayout))]
[Route("/login")]
public class StartPage : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private AppState _appState { get; set; }
    [Inject] private IDorneNoApi _mijnLorvirexApi { get; set; }
    [Inject] private Microsoft.AspNetCore.Components.WebAssembly.Hosting.WebAssemblyHostConfiguration _configuration { get; set; }
    [Inject] private NavigationManager _navigation { get; set; }
    [Inject] private ITokenStore _tokenStore { get; set; }
    [Inject] private Routing _routing { get; set; }
    [Inject] private IStringLocalizer<AppResources> _translator { get; set; }

    /// <summary>
    /// Starts true, so the dummy-login menu is collapsed on first render; ToggleMenu flips it and
    /// NavMenuCssClass turns it into the list's class.
    /// </summary>
    private bool _collapseNavMenu = true;
    public BrowserInfo Info { get; set; }
    /// <summary>
    /// Yields "collapse" while collapsed and null otherwise, so after concatenation the list class
    /// is "flex-column collapse" or "flex-column ".
    /// </summary>
    private string NavMenuCssClass => _collapseNavMenu ? "collapse" : null;
    private bool IsAdmin { get; set; }
    private string PartnerLogo { get; set; }
    public bool PartnerHasMobileApp { get; set; }
    /// <summary>
    /// Disables the login button and drives the Loading indicator; LoginAsRole clears it only on
    /// the paths where it navigates.
    /// </summary>
    public bool IsAuthenticating { get; set; }

    private bool HasDummyLoginEnabled { get; set; }
    /// <summary>
    /// Absolute form of the current address, captured in OnInitializedAsync; IsAppEnabledForPartner
    /// reads it, so it is null before initialization runs.
    /// </summary>
    private Uri Uri { get; set; }
    /// <summary>
    /// Authorization code from the query string; OnInitializedAsync sets it before calling
    /// ProcessUser, which sends it to GetToken.
    /// </summary>
    private string _authCode;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "script");
        builder.AddAttribute(1, "src", "js/appInterop.js");
        builder.CloseElement();
        builder.AddMarkupContent(2, "\r\n\r\n\r\n");

        // BrowserDetect reports the browser through BrowserInfoChanged, which stores the value in
        // Info; it must render before the early return below, or Info could never be filled.
        builder.OpenComponent<PSC.Blazor.Components.BrowserDetect.BrowserDetect>(3);
        builder.AddAttribute(4, "BrowserInfo", Info);
        builder.AddAttribute(5, "BrowserInfoChanged", EventCallback.Factory.Create<BrowserInfo>(this, value => Info = value));
        builder.CloseComponent();

        // Until Info arrives, only the script, the detector and this placeholder render, so the
        // login button is hidden.
        if (Info == null)
        {
            builder.AddMarkupContent(6, "<p>Loading browser info...</p>");
            return;
        }

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "id", "grid-container");
        builder.AddAttribute(11, "class", "flex-center");
        builder.AddMarkupContent(12, "<img id=\"banner-image\" src=\"/Assets/banner.jpg\" alt=\"banner\" aria-hidden=\"true\">");

        // The toggle button appears only when dummy login is enabled, but the menu list below is
        // rendered either way and is only kept collapsed.
        if (HasDummyLoginEnabled)
        {
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "id", "menu-toggler");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
            builder.AddMarkupContent(16, "<img class=\"icon\" src=\"Assets/fontawsome/ellipsis-v-solid.svg\" alt=\"Open/close menu\">");
            builder.CloseElement();
        }

        builder.OpenElement(17, "ul");
        builder.AddAttribute(18, "id", "hidden-menu");
        builder.AddAttribute(19, "class", "flex-column " + NavMenuCssClass);
        // Clicking anywhere in the list, including its link, toggles the menu again.
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
        builder.OpenElement(21, "li");
        builder.AddAttribute(22, "class", "goback");
        builder.OpenElement(23, "a");
        builder.AddAttribute(24, "href", "dummylogin");
        builder.AddAttribute(25, "aria-label", _translator["DummyLoginLabel"].Value);
        builder.AddContent(26, _translator["DummyLoginLabel"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n\r\n            ");

        builder.OpenElement(28, "img");
        builder.AddAttribute(29, "id", "partner-logo");
        builder.AddAttribute(30, "src", PartnerLogo);
        builder.AddAttribute(31, "alt", "Logo");
        builder.AddAttribute(32, "class", "logowgk navbar-brand");
        builder.AddAttribute(33, "aria-hidden", "true");
        builder.CloseElement();
        builder.AddMarkupContent(34, "\r\n            ");

        builder.OpenElement(35, "button");
        builder.AddAttribute(36, "id", "login-button");
        // Disabled while IsAuthenticating is true, so the button cannot start a second login flow
        // while one is running.
        builder.AddAttribute(37, "disabled", IsAuthenticating);
        builder.AddAttribute(38, "class", "btn btn-primary");
        builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartLoginFlow));
        builder.AddContent(40, _translator["AanmeldenKnop"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n            ");

        builder.OpenComponent<Loading>(42);
        builder.AddAttribute(43, "IsLoading", IsAuthenticating);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        var enabledPartner = _configuration["Partner:Name"];
        // bool.Parse accepts only "True" or "False" in any case and throws for a missing or other
        // value, so both Partner flags must be set in configuration.
        HasDummyLoginEnabled = bool.Parse(_configuration["Partner:HasDummyLoginEnabled"]);
        PartnerHasMobileApp = bool.Parse(_configuration["Partner:HasMobileApp"]);
        // For Partner:Name "x", the logo path becomes "/Assets/partners/x/Logo.svg".
        PartnerLogo = $"/Assets/partners/{enabledPartner}/Logo.svg";

        Uri = _navigation.ToAbsoluteUri(_navigation.Uri);
        var queryStrings = QueryHelpers.ParseQuery(Uri.Query);

        // The temptoken and code checks are separate ifs, so an address carrying both runs the
        // temporary login and then the code exchange; role and centraalId are optional.
        if (queryStrings.TryGetValue("temptoken", out var temptoken))
        {
            queryStrings.TryGetValue("role", out var tempRole);
            queryStrings.TryGetValue("centraalId", out var centraalId);
            await ProcessTempLogin(temptoken, tempRole, centraalId);
        }
        if (queryStrings.TryGetValue("code", out var queryValue))
        {
            bool isAdmin = false;
            if (queryStrings.TryGetValue("is_admin", out var isAdminValue))
            {
                // The comparison ignores case: "true", "True" and "TRUE" all give true, while any
                // other value or a missing key leaves isAdmin false.
                isAdmin = isAdminValue.ToString().ToUpper() == "TRUE";
            }

            // We hebben een authorization code ontvangen van het IDP. Deze moet nu ingewisseld worden met een client om de tokens te verkrijgen. createClient zorgt er voor dat de client opnieuw wordt aangemaakt na de doorsturing via de http client handler
            if (_appState.Client == null)
            {
                // Builds a client with the same settings as StartLoginFlow, but only when AppState
                // holds none yet.
                _appState.Client = new ServerDetourOidcClient(new()
                {
                    Authority = _configuration["Oidc:Authority"],
                    ClientId = _configuration["Oidc:ClientId"],
                    Scope = _configuration["Oidc:RequestedScopes"],
                    ServerRedirectUri = _configuration["Oidc:ServerRedirectUri"],
                    PostLogoutRedirectUri = _configuration["Oidc:PostLogoutRedirectUri"],
                    DiscoveryDocument = _configuration["Oidc:DiscoveryDocument"],
                    IdentityTokenValidator = new LorvirexIdentityTokenValidator(),
                    Browser = new Common.Browser(_navigation)
                }, _tokenStore);
            }
            // IsAuthenticating stays true for the whole exchange, and it is not reset if
            // ProcessUser throws.
            IsAuthenticating = true;
            _authCode = queryValue;
            await ProcessUser(isAdmin);
            IsAuthenticating = false;

        }
        else if (queryStrings.TryGetValue("role", out var role))
        {
            // Reached only when no code is present; "admin" in any case sets IsAdmin, which is how
            // the login?role=admin address scheduled by UpdateTokens returns an admin to the admin
            // login.
            IsAdmin = role.ToString().ToUpper() == "ADMIN";
        }
    }

    private bool IsAppEnabledForPartner()
    {
        // Only the scheme, host and path are lowercased and compared, so the query string never
        // affects the result.
        if (!Uri.GetLeftPart(UriPartial.Path).ToLower().Contains("sytania"))
        {
            return false;
        }
        return true;
    }

    private async void OpenApp()
    {
        // A null Info counts as not Android, so the iOS launcher is invoked.
        if (Info?.IsAndroid ?? false)
        {
            await JSRuntime.InvokeVoidAsync("appInterop.launchAppOnAndroidDevice");
        }
        else
        {
            await JSRuntime.InvokeVoidAsync("appInterop.launchAppOnIOSDevice");
        }
    }

    private void ToggleMenu()
    {
        _collapseNavMenu = !_collapseNavMenu;
    }

    private async Task StartLoginFlow()
    {

        IsAuthenticating = true;
        // The HttpClient serves only the discovery request and is disposed when the method ends.
        using var httpClient = new HttpClient();
        var disco = await httpClient.GetDiscoveryDocumentAsync(new DiscoveryDocumentRequest
        {
            Address = _configuration["Oidc:DiscoveryDocument"]
        });

        // A failed discovery fetch throws before any client is built, which leaves the previous
        // AppState.Client in place and IsAuthenticating true.
        if (disco.IsError)
            throw new Exception(disco.Error);

        // Unlike OnInitializedAsync, this always replaces AppState.Client with a fresh client.
        _appState.Client = new ServerDetourOidcClient(new()
        {
            Authority = _configuration["Oidc:Authority"],
            ClientId = _configuration["Oidc:ClientId"],
            Scope = _configuration["Oidc:RequestedScopes"],
            ServerRedirectUri = _configuration["Oidc:ServerRedirectUri"],
            PostLogoutRedirectUri = _configuration["Oidc:PostLogoutRedirectUri"],
            DiscoveryDocument = _configuration["Oidc:DiscoveryDocument"],
            IdentityTokenValidator = new LorvirexIdentityTokenValidator(),
            Browser = new Common.Browser(_navigation)
        }, _tokenStore);

        if (IsAdmin)
        {
            // Admin logins pass extra parameters made of the ASCII bytes of "asAdmin:true" in
            // Base64url form.
            await _appState.Client.LoginAsync(new LoginRequest(), extraParameters: Base64UrlTextEncoder.Encode(Encoding.ASCII.GetBytes("asAdmin:true")));
        }
        else {
            await _appState.Client.LoginAsync();
        }
    }

    /// <summary>
    /// Exchanges _authCode for tokens, then decides where the user lands; admins go straight to
    /// division management after their admin record is stored.
    /// </summary>
    private async Task ProcessUser(bool isTryingLoginAsAdmin)
    {
        TokenResponse loginResult;
        try
        {
            loginResult = await _mijnLorvirexApi.GetToken(_authCode, isTryingLoginAsAdmin);
            await UpdateTokens(loginResult, isTryingLoginAsAdmin);
        }
        catch (Refit.ApiException apiException)
        {
            // A 404 from the exchange, or from the GetDivisions call inside UpdateTokens, sends
            // the user to the no-data page; every other API error propagates.
            if (apiException.StatusCode == HttpStatusCode.NotFound)
            {
                _navigation.NavigateTo("geengegevens", false, false);
                return;
            }
            throw;
        }
        if (isTryingLoginAsAdmin)
        {
            var adminConsumer = await _mijnLorvirexApi.GetAuthenticationAdmin();
            _appState.SetCurrentAdminUser(adminConsumer);
            _navigation.NavigateTo("beheer/divisie");
            return;
        }

        var authenticationResults = await _mijnLorvirexApi.GetAuthentication();

        // These two roles sign in at once, whatever PossibleRoles holds.
        if (new[] { "EHEALTH_MANDATOR", "PARENT" }.Contains(authenticationResults.Role))
        {
            _appState.SetCurrentUser(authenticationResults);
            await LoginAsRole(authenticationResults.Role);
            return;
        }
        // With no possible roles, a set Role is still used; only an empty Role ends on the no-data
        // page.
        if (!authenticationResults.PossibleRoles.Any())
        {
            if (!string.IsNullOrWhiteSpace(authenticationResults.Role))
            {
                _appState.SetCurrentUser(authenticationResults);
                await LoginAsRole(authenticationResults.Role);
                return;
            }
            _navigation.NavigateTo("geengegevens", false, false);
            return;
        }
        _appState.SetCurrentUser(authenticationResults);
        // A set Role wins over PossibleRoles: Role "" with PossibleRoles ["DOCTOR"] logs in as
        // DOCTOR, while Role null with ["DOCTOR","PATIENT"] goes to selectrole.
        if (authenticationResults.PossibleRoles.Length == 1 || !string.IsNullOrWhiteSpace(authenticationResults.Role))
        {
            await LoginAsRole(string.IsNullOrWhiteSpace(authenticationResults.Role) ? authenticationResults.PossibleRoles.First() : authenticationResults.Role);
            return;
        }
        else
        {
            _navigation.NavigateTo("selectrole", false, false);
            return;
        }
    }

    /// <summary>
    /// Swaps the current token for one scoped to role and stores it, then navigates: PATIENT goes
    /// home, mandator and parent roles load their SSIN and go home, and any other role goes to
    /// patient selection. noRedirect suppresses the PATIENT and default navigations but not the
    /// mandator and parent one.
    /// </summary>
    private async Task LoginAsRole(string role, bool noRedirect = false)
    {
        var loginResult = await _mijnLorvirexApi.GetRoleExchange(role);
        // Only the exact string "ADMIN" makes UpdateTokens schedule the admin re-login address.
        await UpdateTokens(loginResult, role == "ADMIN");

        if (role == "PATIENT")
        {
            if (!noRedirect)
            {
                _navigation.NavigateTo("/", false, false);
                IsAuthenticating = false;
            }
            return;
        }
        // Bij een eHealthMandate of ParentMandate (oudervolmachtiging) moeten de patient meteen beschikbaar worden bij het inloggen, omdat we niet het TrustedPerson scherm gaan tonen
        if (new[] { "EHEALTH_MANDATOR", "PARENT" }.Contains(role))
        {
            var ssinResult = await _mijnLorvirexApi.GetAuthenticationSsin();
            _appState.CurrentUser.Ssin = ssinResult.Ssin;
            _navigation.NavigateTo("/", false, false);
            IsAuthenticating = false;
            return;
        }
        if (!noRedirect)
        {
            _navigation.NavigateTo("selectpatient", false, false);
            IsAuthenticating = false;
        }
    }

    /// <summary>
    /// Signs in with a temporary access token from the address and resolves the patient SSIN to
    /// open. It tries the centraalId lookup first, then the role's own patient list, then the
    /// PATIENT's own SSIN, and finally the authentication SSIN endpoint for care organisations,
    /// mandators and parents.
    /// </summary>
    private async Task ProcessTempLogin(string temptoken, string tempRole, string centraalId)
    {
        // Only AccessToken is filled; RefreshToken and ExpiresIn keep their default values when
        // stored.
        var tokens = new TokenResponse { AccessToken = temptoken };

        // The admin flag needs the exact case "ADMIN" here, unlike the uppercase comparisons in
        // OnInitializedAsync.
        await UpdateTokens(tokens, tempRole != null && tempRole.Equals("ADMIN"));

        var authenticationResult = await _mijnLorvirexApi.GetAuthentication();
        _appState.SetCurrentUser(authenticationResult);
        // Deze gaan we pas krijgen na het inloggen (authenticationResult), dus eerst aanmelden om deze te krijgen.
        if (string.IsNullOrWhiteSpace(tempRole) && !string.IsNullOrWhiteSpace(_appState.CurrentUser.Role))
        {
            tempRole = _appState.CurrentUser.Role;
        }

        // noRedirect defers navigation to the end of this method, but mandator and parent roles
        // still navigate inside LoginAsRole first.
        await LoginAsRole(tempRole, true);
        // Clears the alternatives, so CurrentUser holds exactly the role used for the exchange.
        _appState.CurrentUser.PossibleRoles = Array.Empty<string>();
        _appState.CurrentUser.Role = tempRole;

        PatientSsin ssin = null;
        // Voor de meeste gebruikers is de logincode genoeg om de ssin op te halen. Maar indien een personeelslid een lijst van patienten krijgt toegewezen, ondersteund het aanmelden met een ssin ook.

        if (!string.IsNullOrWhiteSpace(centraalId))
        {
            ssin = await _mijnLorvirexApi.GetPatientSsin(centraalId);
        }

        if (ssin == null)
        {
            // The check uses authenticationResult.Role, not tempRole; the as cast gives null when
            // the stored value is not a DriverPatient array, and then the branch is skipped.
            if (new[] { "TRUSTEDPERSON", "CARE_TEAM", "DOCTOR" }.Contains(authenticationResult.Role) &&
              authenticationResult.Patients.ContainsKey(authenticationResult.Role))
            {
              var trustedPersonPatientsJson = authenticationResult.Patients[authenticationResult.Role] as DriverPatient[];
              if (trustedPersonPatientsJson != null 
                && trustedPersonPatientsJson.Any())
              {
                // Zolang we deze branch niet uitvoeren voor een tempToken met centraalId van een rolhouder die meer dan één Patient-lijnrij heeft, is het correct dat we de Ssin uit het eerste Patient-object hier pakken
                ssin = new PatientSsin { Ssin = trustedPersonPatientsJson[0].Ssin };
              }
            }

            if (authenticationResult.Role == "PATIENT")
            {
                ssin = new PatientSsin { Ssin = authenticationResult.Ssin };
            }
        }

        bool dedicatedCareOrganisation = authenticationResult.Role == "LORVIREX_NURSE" || new[] { "EMD", "COZO", "EPD", "ORGANISATION", "APPLICATION_LINK" }.Contains(authenticationResult.AccessChannel);

        if (ssin == null)
        {
            // Next is needed for A) EMD, B) COZO, C) EPD, D) Organisation, E) application links, F) LORVIREXNurses
            // For dedicated eHealth and parents (oudervolmachtiging) accounts, we can directly continue with the correct ssin
            if (dedicatedCareOrganisation || new[] { "EHEALTH_MANDATOR", "PARENT" }.Contains(authenticationResult.Role))
            {
                ssin = await _mijnLorvirexApi.GetAuthenticationSsin();
            }
        }

        // An SSIN found by any step opens the home page with fromtemptoken=true; without one, the
        // user picks a patient.
        if (ssin != null)
        {
            _appState.CurrentUser.Ssin = ssin.Ssin;
            _navigation.NavigateTo("/?fromtemptoken=true", false, false);
        }
        else
        {
            _navigation.NavigateTo("selectpatient", false, false);
        }
    }

    /// <summary>
    /// Stores a token set and schedules the expiry redirect; isAdmin changes only the redirect
    /// address. With no stored access token, the three keys are written fresh; otherwise each is
    /// updated with its previous value passed alongside the new one.
    /// </summary>
    private async Task UpdateTokens(TokenResponse tokens, bool isAdmin)
    {
        var accessToken = await _tokenStore.GetAsync("access_token");

        if (accessToken == null)
        {
            await _tokenStore.SetAsync("access_token", tokens.AccessToken);
            await _tokenStore.SetAsync("refresh_token", tokens.RefreshToken);
            // expires_in holds an absolute UTC time in round-trip "o" format, not a duration;
            // ExpiresIn 3600 stores the moment one hour from now.
            await _tokenStore.SetAsync("expires_in", DateTime.UtcNow.AddSeconds(tokens.ExpiresIn).ToString("o"));
            // ExpiresIn 3600 passes 3600000 milliseconds to redirectAfterTimeout; zero or negative
            // values schedule nothing.
            if (tokens.ExpiresIn > 0)
            {
                if (isAdmin)
                {
                    // OnInitializedAsync reads back the role=admin query to set IsAdmin for the
                    // next login.
                    await JSRuntime.InvokeVoidAsync("redirectAfterTimeout", _navigation.BaseUri 
                    + "login?role=admin", tokens.ExpiresIn * 1000);
                }
                else
                {
                    await JSRuntime.InvokeVoidAsync("redirectAfterTimeout", _navigation.BaseUri 
                    + "login", tokens.ExpiresIn * 1000);
                }
            }
        }
        else
        {
            // The current refresh token and expiry are read first, so each UpdateAsync gets both
            // the old and the new value.
            var refreshToken = await _tokenStore.GetAsync("refresh_token");
            var oldExpiresAt = await _tokenStore.GetAsync("expires_in");
            await _tokenStore.UpdateAsync("access_token", tokens.AccessToken, accessToken);
            await _tokenStore.UpdateAsync("refresh_token", tokens.RefreshToken, refreshToken);
            await _tokenStore.UpdateAsync("expires_in", DateTime.UtcNow.AddSeconds(tokens.ExpiresIn).ToString("o"), oldExpiresAt);
            // This follows the same timer rule as the first-store branch, so each call schedules
            // another redirect.
            if (tokens.ExpiresIn > 0)
            {
                if (isAdmin)
                {
                    await JSRuntime.InvokeVoidAsync("redirectAfterTimeout", _navigation.BaseUri 
                    + "login?role=admin", tokens.ExpiresIn * 1000);
                }
                else
                {
                    await JSRuntime.InvokeVoidAsync("redirectAfterTimeout", _navigation.BaseUri 
                    + "login", tokens.ExpiresIn * 1000);
                }
            }

        }
        // Every sign-in passes here once it holds a token; the pages look up division names in AppState.Divisions.
        AppState.Divisions ??= await _mijnLorvirexApi.GetDivisions();
    }

}
