/*
 * Lists FullProfiel entries for the current patient in pages, and sends the user to the login page
 * first when nobody is signed in. On init LoadData fetches the first page and replaces the list.
 * LoadMoreItems then appends further pages until the service reports that none remain. Both
 * methods keep the response's HasMore flag in _hasMoreItems. Service failures end in a translated
 * error toast instead of an exception.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.KatzAndWeckxPage;

[Route("/PROFIEL_PATIENT")]
public partial class KatzAndWeckxPage : ComponentBase
{
    [Inject] private IToastService toastService { get; set; }
    [Inject] private IStringLocalizer<AppResources> translator { get; set; }
    [Inject] private AppState AppState { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IProfielService ProfielService { get; set; }

    /// <summary>
    /// Copied from the last response's HasMore and false until the first load succeeds, so
    /// LoadMoreItems does nothing before then.
    /// </summary>
    private bool _hasMoreItems;
    List<FullProfiel> Profielen { get; set; }

    public bool IsBusy { get; set; } = true;

    protected override async Task OnInitializedAsync()
    {
        AppState.SetPageTitle(translator["KatzAndWekxMenu"]);

        if (AppState.CurrentUser == null)
        {
            // forceLoad reloads the whole app at the login route, and returning here skips the
            // data fetch.
            NavigationManager.NavigateTo("/login", true);
            return;
        }

        await LoadData();
    }
    
    private async Task LoadData()
    {
        try
        {
            IsBusy = true;
            // Every page asks for 10 items; later pages leave out the ids already shown.
            var response = await ProfielService.LoadKatzAndWeckx(AppState.CurrentPatient.Insz, 10);
            _hasMoreItems = response.HasMore;
            Profielen = new List<FullProfiel>(response.Payload);

        }
        catch (ServiceException ex)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            // Cleared in finally so the busy state ends both on success and on a caught or
            // uncaught failure.
            IsBusy = false;
        }
    }

    private async Task LoadMoreItems()
    {
        // Stops once the last response said nothing is left, so no request is sent.
        if (!_hasMoreItems)
            return;

        try
        {
            // Builds the ids already shown as one string with a trailing separator, e.g. ids 4 and
            // 9 give "4;9;". It is sent with the page size, so the next page leaves them out.
            var loadedIds = Profielen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + $"{id};");
            var response = await ProfielService.LoadKatzAndWeckx(AppState.CurrentPatient.Insz, 10, loadedIds);

            _hasMoreItems = response.HasMore;

            // New items are added to the existing list, so earlier pages stay in place; IsBusy is
            // not touched during this load.
            foreach (var item in response.Payload)
            {
                Profielen.Add(item);
            }
        }
        catch (ServiceException ex)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
    }
}
