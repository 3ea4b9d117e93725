/*
 * Shows a patient's infusion-therapy care dossier as a four-tab page, building its markup by hand
 * with a render tree. On the first parameter set it fetches the dossier list and three
 * patient-wide lists in parallel. It then either redirects to the first dossier or opens the
 * requested one; later route changes to another dossier id go through SwitchZorgDossier.
 * Per-dossier tab data is cached in nullable lists: a switch clears them and reloads only the
 * current tab, and LoadTabs fills the others on first click. IsBusy drives the Loading wrapper
 * around all four sub-pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.InfuusTherapie
{
    /// <summary>
    /// Route matching ignores case, so the lower-case "zorgdossier/..." URIs built in LoadData and
    /// in the submenu resolve to this page; without an id, LoadData picks the first dossier.
    /// </summary>
    [Route("/ZORGDOSSIER/INFUUSTHERAPIE/{DossierId?}")]
    public class InfuusTherapiePage : ComponentBase
    {
        [Inject] private IZorgService ZorgService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] AppState AppState { get; set; }
        [Inject] IStringLocalizer<AppResources> Translator { get; set; }
        [Inject] IToastService ToastService { get; set; }

        [Parameter] public string? DossierId { get; set; }

        /// <summary>
        /// Fixed for this page; it gives the initial page title, filters every dossier-specific
        /// service fetch and forms the submenu and navigation paths.
        /// </summary>
        private readonly TypeZorgDossier _dossierType = TypeZorgDossier.Infuustherapie;

        private bool IsBusy { get; set; }

        /// <summary>
        /// These three lists are fetched per patient (by Insz only) in LoadData and are not cleared
        /// when the dossier changes.
        /// </summary>
        private List<VoedingsInfo> VoedingsInfos { get; set; }
        private List<HydratatieToestand> HydratatieToestanden { get; set; }
        private List<Allergie> RelevantAllergies { get; set; }
        /// <summary>
        /// The lists from here to Documenten belong to the active dossier; null means not yet
        /// loaded, which is what LoadTabs checks before fetching.
        /// </summary>
        private List<FullZorgInstructie> FullZorgInstructies { get; set; }
        private List<FullObservatie> FullObservaties { get; set; }
        private List<FotoDateModel> Fotos { get; set; }
        public List<ParameterTypeList> Parameters { get; set; }
        private List<FullVerslag> Documenten { get; set; }
        /// <summary>
        /// Null until the first fetch completes; OnParametersSetAsync treats null and empty alike
        /// and calls LoadData again, so a patient with no dossiers gets a refetch on every
        /// parameter set.
        /// </summary>
        private List<SmallDossier>? _dossiers = null;
        /// <summary>
        /// Kept across dossier switches so SwitchZorgDossier reloads whichever tab the user last
        /// clicked.
        /// </summary>
        private TabName _currentTab = TabName.Behandeling;
        /// <summary>
        /// Id of the dossier whose data is shown; a parameter set with this same id leads to no
        /// fetch.
        /// </summary>
        private string? _activeDossierId = null;

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames across renders; each of
        /// the four tab calls takes one outer number and opens a region for its own frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "tabpanel");

            RenderTab(builder, 3, "radio-behandeling", TabName.Behandeling, "BehandelingTabLabel", true);
            RenderTab(builder, 4, "radio-fotos", TabName.Fotos, "FotosTabLabel", false);
            RenderTab(builder, 5, "radio-parameters", TabName.Parameters, "ParametersTabLabel", false);
            RenderTab(builder, 6, "radio-documenten", TabName.Documenten, "DocumentenMenu", false);

            // All four sub-pages are always rendered inside Loading and each gets its list as is,
            // so a tab not yet loaded receives null.
            builder.OpenComponent<Loading>(7);
            builder.AddAttribute(8, "IsLoading", IsBusy);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BehandelingPage>(10);
                content.AddAttribute(11, "FullZorgInstructies", FullZorgInstructies);
                content.AddAttribute(12, "FullObservaties", FullObservaties);
                content.AddAttribute(13, "RelevantAllergies", RelevantAllergies);
                content.AddAttribute(14, "VoedingsInfos", VoedingsInfos);
                content.AddAttribute(15, "HydratatieToestanden", HydratatieToestanden);
                content.CloseComponent();

                content.OpenComponent<FotoPage>(16);
                content.AddAttribute(17, "FotosPerDate", Fotos);
                content.CloseComponent();

                content.OpenComponent<ParameterPage>(18);
                content.AddAttribute(19, "ParametersTypes", Parameters);
                content.CloseComponent();

                content.OpenComponent<DocumentenPage>(20);
                content.AddAttribute(21, "Documenten", Documenten);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits one radio input and its label. OpenRegion gives the inner frames their own
        /// sequence space, so the numbers 0 to 8 here do not clash with the caller's. All inputs
        /// share one name, so checking one unchecks the others.
        /// </summary>
        private void RenderTab(RenderTreeBuilder builder, int sequence, string inputId, TabName tab, string labelKey, bool isChecked)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "radio");
            builder.AddAttribute(2, "id", inputId);
            builder.AddAttribute(3, "name", "wondzorg-pagina");
            builder.AddAttribute(4, "checked", isChecked);
            builder.CloseElement();

            builder.OpenElement(5, "label");
            builder.AddAttribute(6, "for", inputId);
            // Clicking the label both checks its radio through the for attribute and calls
            // LoadTabs with the captured tab; the EventCallback rerenders the component once the
            // load finishes.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadTabs(tab)));
            builder.AddContent(8, Translator[labelKey].Value);
            builder.CloseElement();

            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            if (AppState.CurrentUser == null)
            {
                // Forces a full page load of the login route and skips setting the title.
                NavigationManager.NavigateTo("/login", true);
                return;
            }

            // The title starts as the enum name and is replaced by the dossier title in
            // SwitchZorgDossier.
            AppState.SetPageTitle(_dossierType.ToString());
        }

        protected override async Task OnParametersSetAsync()
        {
            if (_dossiers == null || _dossiers.Count == 0)
            {
                //initial load or reload (see dossier menu event in the wrapper)
                await LoadData();
            } else if (!string.IsNullOrEmpty(DossierId) && DossierId != _activeDossierId)
            {
                //user clicked on a different dossier
                await SwitchZorgDossier(DossierId!);
            }
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                string? firstDossierId = null;
                // The ContinueWith callbacks read task.Result, so a failed fetch surfaces as an
                // AggregateException when the tasks are awaited; the catch below unwraps it.
                var taskDossiers = ZorgService.FetchWondzorgDossiers(AppState.CurrentPatient!.Insz, _dossierType).ContinueWith((task) =>
                {
                    // Stored while the other fetches may still be running; the rest of LoadData
                    // reads it only after WhenAll.
                    _dossiers = task.Result;

                    if (_dossiers != null)
                    {
                        // Null when the patient has no dossier of this type.
                        firstDossierId = _dossiers.FirstOrDefault()?.Id;

                        // A submenu is only added for two or more dossiers; for example, dossiers
                        // with ids a and b give items zorgdossier/Infuustherapie/a and
                        // zorgdossier/Infuustherapie/b under the parent
                        // zorgdossier/Infuustherapie.
                        if (_dossiers.Count > 1)
                        {
                            //Add submenu
                            var submenu = _dossiers.Select(c => new HomeMenuItem()
                            {
                                Id = $"zorgdossier/{_dossierType}/{c.Id}",
                                Title = c.Titel,
                            }).ToList();

                            AppState.AddSubmenuItems(this, submenu, $"zorgdossier/{_dossierType}");
                        }
                    }
                });

                var taskVoedingsInfo = ZorgService.FetchVoedingsInfo(AppState.CurrentPatient.Insz).ContinueWith((task) =>
                {
                    // Copies the fetched collection into a new list owned by this page.
                    VoedingsInfos = new List<VoedingsInfo>(task.Result);
                });

                var taskHydratatieToestanden = ZorgService.FetchHydratatieToestanden(AppState.CurrentPatient.Insz).ContinueWith((task) =>
                {
                    HydratatieToestanden = new List<HydratatieToestand>(task.Result);
                });

                var taskRelevantAllergies = ZorgService.FetchRelevantAllergies(AppState.CurrentPatient.Insz).ContinueWith((task) =>
                {
                    RelevantAllergies = new List<Allergie>(task.Result);
                });

                // Only after all four continuations finish are _dossiers and firstDossierId read
                // below.
                await Task.WhenAll(taskDossiers, taskVoedingsInfo, taskHydratatieToestanden, taskRelevantAllergies);

                // With no id (or "main"), navigating to the first dossier changes the route
                // parameter, which runs OnParametersSetAsync again; with _dossiers now filled it
                // goes to SwitchZorgDossier, and that call loads the current tab. A given id is
                // opened as it is.
                if (firstDossierId != null && (string.IsNullOrEmpty(DossierId) || DossierId == "main"))
                    NavigationManager.NavigateTo($"zorgdossier/{_dossierType}/{firstDossierId}", false, replace: false);
                else if (firstDossierId != null)
                    await SwitchZorgDossier(DossierId);
                // Also reached when the patient has no dossier of this type: the tab lists then
                // stay null and nothing more is fetched.
                IsBusy = false;
            }
            catch (AggregateException e) when (e.InnerException is ServiceException)
            {
                IsBusy = false;
                ToastService.ShowError(Translator["ErGingIetsMisOphalenDataError"]);
            }
        }

        private async Task SwitchZorgDossier(string dossierId)
        {
            IsBusy = true;

            try
            {
                // Clears every per-dossier list so LoadTabs fetches them again; the three
                // patient-wide lists from LoadData are kept.
                FullZorgInstructies = null;
                FullObservaties = null;

                Fotos = null;
                Parameters = null;
                Documenten = null;

                var dossier = _dossiers?.FirstOrDefault(c => c.Id == dossierId);
                if (dossier != null)
                {
                    AppState.SetPageTitle(dossier.Titel);
                    // Set before the tab loads, so a failed load for this id is not retried by a
                    // later parameter set with the same id.
                    _activeDossierId = dossierId;
                } else
                {
                    // Caught by the general handler below, which shows the general error toast
                    // rather than the data-fetch one.
                    throw new Exception("DossierId not found");
                }

                // Only the current tab is fetched; the others stay null and load when their label
                // is clicked. LoadTabs catches its own ServiceException.
                await LoadTabs(_currentTab);
            }
            catch (ServiceException)
            {
                ToastService.ShowError(Translator["ErGingIetsMisOphalenDataError"]);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(Translator["ErGingIetsMisError"]);
            }
            finally
            {
                IsBusy = false;
            }
        }

        //Tabs
        private enum TabName
        {
            Behandeling,
            Fotos,
            Parameters,
            Documenten
        }

        private async Task LoadTabs(TabName clickedTab)
        {
            IsBusy = true;

            try
            {
                switch (clickedTab)
                {
                    case TabName.Behandeling:
                        // Both lists are set together by LoadBehandelingTab, so this checks
                        // whether that call has run for the current dossier.
                        if (FullZorgInstructies == null && FullObservaties == null)
                        {
                            await LoadBehandelingTab();
                        }
                        break;

                    case TabName.Fotos:
                        if (Fotos == null)
                        {
                            await LoadFotoTab();
                        }
                        break;

                    case TabName.Parameters:
                        if (Parameters == null)
                        {
                            // DossierId is the route value; SwitchZorgDossier is always called
                            // with that same value, so it matches _activeDossierId.
                            Parameters = await ZorgService.FetchZorgParameters(AppState.CurrentPatient.Insz, _dossierType, DossierId);
                        }
                        break;

                    case TabName.Documenten:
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

            // Set even after a failed fetch; the list stays null, so clicking the tab again
            // retries the fetch.
            _currentTab = clickedTab;
            IsBusy = false;
        }

        private async Task LoadBehandelingTab()
        {
            var data = await ZorgService.FetchZorgBehandeling(AppState.CurrentPatient.Insz, _dossierType, DossierId);
            FullZorgInstructies = new();
            FullObservaties = new ();

            if (data.Zorginstructies != null && data.Zorginstructies.Any())
            {
                FullZorgInstructies.AddRange(data.Zorginstructies);
                // Only the last instruction is flagged; of three instructions, the third gets
                // IsLast. Observations get no such flag.
                FullZorgInstructies.Last().IsLast = true;
            }

            if (data.Observaties != null && data.Observaties.Any())
            {
                FullObservaties.AddRange(data.Observaties);
            }
        }

        private async Task LoadFotoTab()
        {
            var fullFotos = await ZorgService.FetchZorgdossierFotos(AppState.CurrentPatient.Insz, _dossierType, DossierId);
            // Replaced by an empty list even when nothing is fetched, so the tab counts as loaded
            // and is not fetched again.
            Fotos = new List<FotoDateModel>();

            if (fullFotos != null && fullFotos.Any())
            {
                // Days are keyed by their invariant dd/MM/yyyy text, which drops the time;
                // Distinct keeps the order of first appearance, so groups follow the fetched order
                // and are not sorted.
                var distinctDates = fullFotos.Select(c => (c.Datum).ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)).Distinct();

                foreach (var date in distinctDates.ToList())
                {
                    var fotoDateModel = new FotoDateModel()
                    {
                        Date = DateTime.ParseExact(date, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture),
                        Fotos = fullFotos.Where(c => (c.Datum).Date.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture) == date).ToList(),
                    };

                    Fotos.Add(fotoDateModel);
                }

                // Only the final group is flagged; the Any check above ensures at least one group
                // exists.
                Fotos.Last().IsLast = true;
            }
        }
    }
}
