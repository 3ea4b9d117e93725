/*
 * Logs which tab of the current patient's record is opened on each navigation. The path is
 * upper-cased and mapped to a tab code. That code is sent to the API only when a patient with a
 * non-blank Insz is selected and the code is in the allowed list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using DorneNo.Model.Api;
using DorneNo.Web.Common;

namespace DorneNo.Web;

public partial class App
{
	[Inject] public IDorneNoApi LorvirexApi { get; set; }
	[Inject] private AppState _appState { get; set; }

	private async void OnNavigating(NavigationContext context)
	{
		if (_appState.CurrentPatient is null || string.IsNullOrWhiteSpace(_appState.CurrentPatient.Insz))
		{
			return;
		}

		var formattedPath = context.Path.ToUpperInvariant();

		// Substring checks catch sub-paths, in this order, so "wondzorg/detail" becomes
		// "WONDZORG", and a path containing both "WONDZORG" and "DIABETES" logs as "WONDZORG".
		if (formattedPath.Contains("WONDZORG"))
		{
			formattedPath = "WONDZORG";
		}
		else if (formattedPath.Contains("INFUUSTHERAPIE"))
		{
			formattedPath = "INFUUSTHERAPIE";
		}
		else if (formattedPath.Contains("DIABETES"))
		{
			formattedPath = "DIABETES";
		}
		else
		{
			// Only whole-path matches are renamed here; any other path keeps its upper-cased form,
			// so "verslagen" becomes "VERSLAGEN".
			formattedPath = formattedPath.ToUpperInvariant() switch
			{
				"DASHBOARD" => "PROFIEL_PATIENT",
				"SELECTPATIENT" => "DASHBOARD_ARTS",
				"ZORGEN" => "INGEPLANDE_ZORGEN",
				"PLANNING" => "INGEPLANDE_ZORGEN",
				_ => context.Path.ToUpperInvariant(),
			};
		}

		var allowedTabs = new List<string>
		{
			"ALGEMENE_INFO",
			"ALLERGIEEN",
			"CONTACTGEGEVENS_LORVIREX",
			"CONTACTPERSONEN",
			"CONTACTPERSONEN_TOEGANG_BEHEER",
			"DASHBOARD_ARTS",
			"DIABETES",
			"EXTERNE_HULPVERLENERS",
			"FEEDBACK",
			"INFUUSTHERAPIE",
			"INGEPLANDE_ZORGEN",
			"MEDICATIE_INFO",
			"OBSERVATIES",
			"PARAMETERS",
			"PARAMETERS_INPUT",
			"PROBLEEM_MELDEN",
			"PROFIEL_ARTS",
			"PROFIEL_PATIENT",
			"STATUS_UIT_ZORG",
			"VERSLAGEN",
			"WONDZORG",
			"ZORGEN"
		};
		// Any path whose code is not in this list is not logged.
		if (allowedTabs.Contains(formattedPath) is false)
		{
			return;
		}

		try
		{
			await LorvirexApi.LogTabbladAccess(_appState.CurrentPatient.Insz, formattedPath);
		}
		catch (Exception e) when (e is HttpRequestException or Refit.ApiException)
		{
			// An access that cannot be logged, as with the backend down, leaves the navigation as it is.
		}
	}
}
