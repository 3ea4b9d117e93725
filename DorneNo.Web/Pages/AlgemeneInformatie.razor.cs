/*
 * Loads the current patient's addresses for a page once it is initialized. It first sets the page
 * title, then sends visitors without a current user to the login route, and otherwise awaits
 * LoadData. IsBusy starts true and stays true until the fetch attempt ends.
 */
using Microsoft.Extensions.Localization;

using DorneNo.Model.Common;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;


using Blazored.Toast.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace DorneNo.Web.Pages
{
	public partial class AlgemeneInformatie
	{
		[Inject]
		private WebAssemblyHostConfiguration _configuration { get; set; }

		[Inject]
		private IToastService? _toastService { get; set; }

		[Inject]
		private AppState? _appState { get; set; }

		[Inject]
		private NavigationManager? _navigationManager { get; set; }

		[Inject]
		private IAddressesPatientService? _addressesPatientService { get; set; }

		[Inject]
		private IStringLocalizer<AppResources>? _translator { get; set; }

		private List<AdresPatient>? addresses;

		public bool IsBusy { get; set; } = true;

		protected override async Task OnInitializedAsync()
		{
			_appState.SetPageTitle(_translator["AlgemeneInformatieMenu"]);

			// The title is set before this check, so a redirected visit still updates it;
			// returning here skips LoadData.
			if (_appState.CurrentUser == null)
			{
				_navigationManager.NavigateTo("/login", forceLoad: true);
				return;
			}

			await LoadData();
		}

		private async Task LoadData()
		{
			try
			{
				IsBusy = true;
				// The fetch is keyed by the current patient's Insz; exceptions other than
				// ServiceException are not caught here.
				addresses = await _addressesPatientService.FetchAddressesPatient(_appState.CurrentPatient.Insz);
			}
			catch (ServiceException)
			{
				_toastService.ShowError(_translator["ErGingIetsMisOphalenDataError"]);
			}
			finally
			{
				// Runs after failures too, so the page leaves the loading state; on a
				// ServiceException addresses stays null and the markup renders an empty address
				// block.
				IsBusy = false;
			}
		}
	}
}
