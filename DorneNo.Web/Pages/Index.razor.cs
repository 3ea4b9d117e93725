/*
 * Runs when the user lands on the root page and decides where to send them. Users with no current
 * user go to login. Unless the login came from a temp token or the role is PARENT or
 * EHEALTH_MANDATOR, the user is fetched again: no possible roles leads to a no-data page, several
 * roles lead to role selection, and exactly one role leads to a token exchange for that role. The
 * patient and its dossier parts are then loaded, the menu is built from them and the page moves on
 * to the dashboard. Service errors become either a navigation or a translated message shown as a
 * heading.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Security;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/")]
public class Index : ComponentBase
{
    [Inject] private IDorneNoApi _mijnLorvirexApi { get; set; }

    [Inject] private ITokenStore _tokenStore { get; set; }

    [Inject] private IUserService _userService { get; set; }

    [Inject] private IWebDossierService _webDossierService { get; set; }

    [Inject] private IStringLocalizer<AppResources> _translator { get; set; }

    [Inject] private Routing _routing { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private AppState _appState { get; set; }

    /// <summary>
    /// Only a non-blank value is rendered, as a single h3; HandleError is what sets it.
    /// </summary>
    public string ErrorMessage { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrWhiteSpace(ErrorMessage))
        {
            builder.OpenElement(0, "h3");
            builder.AddContent(1, ErrorMessage);
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
	{
		// if user isn't logged in, exit Index and go to login seiten
		if(_appState.CurrentUser ==null)
		{
			// The second argument forces a full page load instead of client-side routing.
			_navigationManager.NavigateTo("/login",true);
			return;
		}
		var uri = _navigationManager.ToAbsoluteUri(_navigationManager.Uri);
		var queryParameters = QueryHelpers.ParseQuery(uri.Query);
		// Only whether the key is present matters; its value is discarded, so "?fromtemptoken"
		// with no value also counts.
		var didLoginFromTempToken = queryParameters.TryGetValue("fromtemptoken", out _);
		// for non select role seiten we don't need to fetch the user again
		if (!(didLoginFromTempToken || _appState.CurrentUser.Role == "PARENT" ||
		      _appState.CurrentUser.Role == "EHEALTH_MANDATOR"))
		{
			try
			{
				// The user is replaced before the role checks below, so PossibleRoles comes from
				// the freshly fetched object.
				_appState.SetCurrentUser(await _userService.FetchUserObject());
			}
			catch (ServiceException e)
			{
				HandleError(e);
				return;
			}

			if (!_appState.CurrentUser.PossibleRoles.Any())
			{
				_navigationManager.NavigateTo("geengegevens", false, false);
				return;
			}

			// Past this check exactly one possible role is left, which the exchange below relies
			// on.
			if (_appState.CurrentUser.PossibleRoles.Length > 1)
			{
				_navigationManager.NavigateTo("selectrole", false, false);
				return;
			}
		}

		// we can have only one role for log in
		// always do exchange with correct role
		try
		{
			// Same condition as the block above, so a temp-token login or a PARENT or
			// EHEALTH_MANDATOR user keeps the tokens already stored.
			if(!(didLoginFromTempToken || _appState.CurrentUser.Role == "PARENT" || _appState.CurrentUser.Role == "EHEALTH_MANDATOR"))
			{
				await LoginAsRole(_appState.CurrentUser.PossibleRoles.First());
			}

			_appState.SetCurrentPatient(await _userService.FetchPatient(_appState.CurrentUser.Ssin));
		}
		catch (ServiceException e)
		{
			HandleError(e);
			return;
		}

		// This call sits outside the try, so a ServiceException from it leaves OnInitializedAsync
		// instead of reaching HandleError.
		var dossierOnderdelen =
			await _webDossierService.FetchDossierOnderdelen(_appState.CurrentPatient.Insz,
				_appState.CurrentUser.Role);
		_routing.CreateMenu(dossierOnderdelen);

        _navigationManager.NavigateTo("/dashboard", false, false);
	}

	private async Task LoginAsRole(string role)
	{
		// Each old value is read before any update because UpdateAsync takes it as the value being
		// replaced.
		var response = await _mijnLorvirexApi.GetRoleExchange(role);
		var oldAccessToken = await _tokenStore.GetAsync("access_token");
		var oldRefreshToken = await _tokenStore.GetAsync("refresh_token");
		var oldExpiresAt = await _tokenStore.GetAsync("expires_in");
		await _tokenStore.UpdateAsync("access_token", response.AccessToken, oldAccessToken);
		await _tokenStore.UpdateAsync("refresh_token", response.RefreshToken, oldRefreshToken);
		// Stores an absolute UTC moment in round-trip "o" format: an ExpiresIn of 3600 becomes the
		// current UTC time plus one hour.
		await _tokenStore.UpdateAsync("expires_in", DateTime.UtcNow.AddSeconds(response.ExpiresIn).ToString("o"),
			oldExpiresAt);
	}

	/// <summary>
	/// NotFound only navigates and leaves ErrorMessage untouched; any message not listed here
	/// changes nothing, so the page renders empty.
	/// </summary>
	private void HandleError(ServiceException exception)
	{
		if (exception.Message == "NotFound")
			_navigationManager.NavigateTo("geengegevens", false, false);
		if (exception.Message == "ExclusionFound")
			ErrorMessage = _translator["ExplicieteUitsluiting"];
		if (exception.Message == "NoConsent")
			ErrorMessage = _translator["GeenInformedConsent"];
		if (exception.Message == "NoTherapeuticRelation")
			ErrorMessage = _translator["GeenTherapeutischeRelatie"];
	}
}
