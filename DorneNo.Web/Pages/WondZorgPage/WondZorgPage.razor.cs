/*
 * Shows one wound care dossier of the current patient, with several tabs that load only when
 * needed. On init LoadData fetches the dossier list and three patient-wide lists in parallel.
 * OnParametersSetAsync then maps the route's DossierId to a dossier: an empty id or "main"
 * redirects to the first dossier, and any other new id runs SwitchZorgDossier. Switching clears
 * all tab data and reloads only the current tab through LoadTabs, which fetches a tab only while
 * its data is null. IsBusy is shared by these steps, and SwitchZorgDossier waits for it to clear.
 */
using System.Globalization;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.WondZorgPage;

[Route("/ZORGDOSSIER/WONDZORG/{DossierId?}")]
public partial class WondZorgPage : ComponentBase
{
    /// <summary>
    /// Fixed to Wondzorg; its name goes into every navigation path and submenu id, and it is passed
    /// to each dossier fetch.
    /// </summary>
    private readonly TypeZorgDossier _dossierType = TypeZorgDossier.Wondzorg;
    private List<SmallDossier> _dossiers = new();
    private TabName _currentTab;
    /// <summary>
    /// Id of the dossier whose tabs are shown; set only after the id is found in _dossiers, and
    /// compared with DossierId so a repeated id does not switch again.
    /// </summary>
    private string _activeDossierId;

    [Inject] private IZorgService ZorgService { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private AppState AppState { get; set; }
    [Inject] private IStringLocalizer<AppResources> Translator { get; set; }
    [Inject] private IToastService ToastService { get; set; }
    [Parameter] public string DossierId { get; set; }
    
    private bool IsBusy { get; set; }
    private List<VoedingsInfo> VoedingsInfos { get; set; }
    private List<HydratatieToestand> HydratatieToestanden { get; set; }
    private List<Allergie> RelevantAllergies { get; set; }
    
    private List<FullZorgInstructie> FullZorgInstructies { get; set; }
    private List<FullObservatie> FullObservaties { get; set; }

    private List<FullTIMEParameter> TimeParameters { get; set; }
    
    private List<FotoDateModel> Fotos { get; set; }
    
    public List<ParameterTypeList> Parameters { get; set; }
    
    private List<FullVerslag> Documenten { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        if (AppState.CurrentUser == null)
        {
            NavigationManager.NavigateTo("/login", true);
            return;
        }

        await LoadData();
        
        // Set after loading, so the title is the enum name until a dossier switch sets it to that
        // dossier's title.
        AppState.SetPageTitle(_dossierType.ToString());
    }

    protected override async Task OnParametersSetAsync()
    {
        // A null or empty list means the dossiers are not loaded yet, so they are fetched instead
        // of resolving the id.
        if (_dossiers?.Count > 0)
        {
            // "main" is the submenu's route for the dossier list. It, like no id at all, redirects
            // to the first dossier and pushes a new history entry.
            if (string.IsNullOrEmpty(DossierId) || DossierId == "main")
            {
                // DossierId is updated before navigating, so the component already holds the
                // target id; with dossier ids 7 and 9 this goes to "zorgdossier/Wondzorg/7".
                string newDossierId = _dossiers.First().Id;
                DossierId = newDossierId;
                NavigationManager.NavigateTo("zorgdossier/" + _dossierType + "/" + newDossierId, forceLoad: false, replace: false);
            }
            else if (DossierId != _activeDossierId)
            {
                await SwitchZorgDossier(DossierId);
            }
        }
        else
        {
            await LoadData();
        }
    }

    private async Task LoadData()
    {
        try
        {
            IsBusy = true;
            
            // The four fetches run at the same time; each continuation stores its result in a
            // field, and WhenAll waits for all of them before IsBusy is cleared.
            var loadDossiers = ZorgService.FetchWondzorgDossiers(AppState.CurrentPatient.Insz, _dossierType).ContinueWith(task =>
            {
                _dossiers = task.Result;

                if (_dossiers != null)
                {
                    // With a single dossier no submenu is added.
                    if (_dossiers.Count > 1)
                    {
                        // make left menu submenu with all dossiers
                        var submenuItems = _dossiers.Select(c => new HomeMenuItem()
                        {
                            Id = "zorgdossier/" + _dossierType + "/" + c.Id,
                            Title = c.Titel,
                            Action = null
                        }).ToList();
                        AppState.AddSubmenuItems(this, submenuItems, "zorgdossier/" + _dossierType + "/main");
                    }
                }
            });
            
            var loadVoedingsInfo = ZorgService.FetchVoedingsInfo(AppState.CurrentPatient.Insz).ContinueWith(task =>
            {
                VoedingsInfos = new List<VoedingsInfo>(task.Result);
            });

            var loadHydratatieToestanden = ZorgService.FetchHydratatieToestanden(AppState.CurrentPatient.Insz).ContinueWith(task =>
            {
                HydratatieToestanden = new List<HydratatieToestand>(task.Result);
            });

            var loadRelevantAllergies = ZorgService.FetchRelevantAllergies(AppState.CurrentPatient.Insz).ContinueWith(task =>
            {
                RelevantAllergies = new List<Allergie>(task.Result);
            });

            await Task.WhenAll(loadDossiers, loadVoedingsInfo, loadHydratatieToestanden, loadRelevantAllergies);
            IsBusy = false;
        }
        // The continuations read task.Result, so a failed fetch arrives wrapped.
        catch (AggregateException e) when (e.InnerException is ServiceException)
        {
            // Cleared here as well because the line after WhenAll is skipped when a fetch fails.
            IsBusy = false;
            ToastService.ShowError(Translator["ErGingIetsMisOphalenDataError"]);
        }
    }

    private async Task SwitchZorgDossier(string dossierId)
    {
        // Another load is running; this retries every 100 ms until IsBusy is false, then starts
        // the switch.
        if (IsBusy)
        {
            await Task.Delay(100);
            await SwitchZorgDossier(dossierId);
            return;
        }
        
        IsBusy = true;
        try
        {
            // Reset data tabs in order to let components know the data is empty and their state will reset.
            FullZorgInstructies = null;
            FullObservaties = null;
            TimeParameters = null;
            Fotos = null;
            Parameters = null;
            Documenten = null;

            // Set page title to match the dossier
            var dossier = _dossiers?.FirstOrDefault(c => c.Id == dossierId);
            if (dossier != null)
            {
                AppState.SetPageTitle(dossier.Titel);
                _activeDossierId = dossierId;
            }
            else
            {
                // An unknown id leaves _activeDossierId unchanged and reaches the general catch,
                // which shows the generic error toast.
                throw new Exception("DossierId not found");
            }
            
            // Reloads the tab that was open before the switch; the other tabs stay null until they
            // are opened.
            await LoadTabs(_currentTab);
        }
        catch (ServiceException)
        {
            ToastService.ShowError(Translator["ErGingIetsMisOphalenDataError"]);
        }
        catch (Exception)
        {
            ToastService.ShowError(Translator["ErGingIetsMisError"]);
        }
        finally
        {
            // LoadTabs also clears IsBusy when it ends; this covers the paths that throw before it
            // runs.
            IsBusy = false;
        }
    }
    
    private async Task LoadTabs(TabName clickedTab)
    {
        IsBusy = true;
        try
        {
            switch (clickedTab)
            {
                case TabName.BEHANDELING:
                    // LoadBehandelingTab sets both lists together, so both being null means this
                    // tab has not loaded for the current dossier.
                    if (FullZorgInstructies == null && FullObservaties == null )
                    {
                        await LoadBehandelingTab();
                    }
                    break;
                case TabName.TIME:
                    if (TimeParameters == null)
                    {
                        await LoadTimeTab();
                    }
                    break;
                case TabName.FOTOS:
                    if (Fotos == null)
                    {
                        await LoadFotoTab();
                    }
                    break;
                case TabName.PARAMETERS:
                    if (Parameters == null)
                    {
                        // Uses the route parameter DossierId, which OnParametersSetAsync keeps
                        // equal to the dossier being switched to.
                        Parameters = await ZorgService.FetchZorgParameters(AppState.CurrentPatient.Insz, _dossierType, DossierId);
                    }
                    break;
                case TabName.DOCUMENTEN:
                    if (Documenten == null)
                    {
                        Documenten = await ZorgService.FetchZorgDocumenten(AppState.CurrentPatient.Insz, _dossierType, DossierId);
                    }
                    break;
            }
        }
        catch (ServiceException)
        {
            ToastService.ShowError(Translator["ErGingIetsMisOphalenDataError"]);
        }

        // Stored even when the fetch failed, so the next dossier switch tries this tab again.
        _currentTab = clickedTab;
        IsBusy = false;
    }

    private async Task LoadBehandelingTab()
    {
        var full = await ZorgService.FetchZorgBehandeling(AppState.CurrentPatient.Insz, _dossierType, DossierId);
            
        // Both lists are created even when the response has no items, so an empty dossier counts
        // as loaded and is not fetched again.
        FullZorgInstructies = new List<FullZorgInstructie>();
        FullObservaties = new List<FullObservatie>();
            
        if (full.Zorginstructies != null && full.Zorginstructies.Any())
        {
            FullZorgInstructies.AddRange(full.Zorginstructies);
            // Only the final instruction gets the IsLast flag; observations get no such mark.
            FullZorgInstructies.Last().IsLast = true;
        }
            
        if (full.Observaties != null && full.Observaties.Any())
        {
            FullObservaties.AddRange(full.Observaties);
        }
    }

    private async Task LoadTimeTab()
    {
        TimeParameters = await ZorgService.FetchZorgTimeParameters(AppState.CurrentPatient.Insz, _dossierType, DossierId);

        // Als laatste item kenmerken dat het de laatste is, zodat er een divider[-] bij getoond wordt
        if (TimeParameters != null && TimeParameters.Any())
        {
            TimeParameters.Last().IsLast = true;
        }
    }

    private async Task LoadFotoTab()
    {
        List<FullFoto> fotos = await ZorgService.FetchZorgdossierFotos(AppState.CurrentPatient.Insz, _dossierType, DossierId);

        Fotos = new List<FotoDateModel>();
        
        // Groepeer de foto's per datum
        if (fotos != null && fotos.Any())
        {
            // Each photo's date becomes a day string, so photos taken at different hours of one
            // day share a key; three photos, two from one day and one from another, give two
            // groups.
            var dates = fotos.Select(c => c.Datum.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).Distinct();

            foreach (string date in dates)
            {
                // Date is parsed back from the day string, so it holds midnight of that day, and
                // the group takes every photo whose date falls on that day.
                FotoDateModel model = new FotoDateModel
                {
                    Date = DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture),
                    Fotos = fotos.Where(c => c.Datum.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) == date).ToList()
                };
            
                Fotos.Add(model);
            }

            // Als laatste item kenmerken dat het de laatste is, zodat er een divider[-] bij getoond wordt
            Fotos.Last().IsLast = true;
        }
    }
}
