/*
 * Renders an admin grid of dossier parts against seven roles, with one checkbox per cell that
 * shows whether that role has a rights entry for the part, and saves changes through
 * IDossierService. On first load, a visitor with no current admin user is sent to the admin login;
 * otherwise the parts are fetched. A checkbox change is not applied at once but recorded as a
 * pending toggle in ChangedDossiers, and a second change on the same cell cancels it. The save
 * button appears only while toggles are pending. Saving sends one allow or remove call per toggle,
 * then reloads the whole list and shows success only if SaveFailed stayed false.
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

namespace DorneNo.Web.AdminPages.Toegangsrechten
{
    [Route("/BEHEER/TOEGANGSRECHTEN")]
    public class ToegangsrechtenPage : ComponentBase
    {
        /// <summary>
        /// These strings are the RolId values that are compared with existing rights and written
        /// into new ones.
        /// </summary>
        private const string ARTS = "ARTS";
        private const string PATIENT = "PATIENT";
        private const string VERTROUWENSPERSOON = "VERTROUWENSPERSOON";
        private const string ZORGTEAM = "ZORGTEAM";
        private const string EXTERNE_VERPLEEGKUNDIGE = "EXTERNE_VERPLEEGKUNDIGE";
        private const string MAATSCHAPPELIJK_WERKER = "MAATSCHAPPELIJK_WERKER";
        private const string APOTHEKER = "APOTHEKER";

        /// <summary>
        /// Added as an attribute with no value to every element this component renders.
        /// </summary>
        private const string ScopeAttribute = "b-w6dy1c4p1m";

        /// <summary>
        /// The first label heads the tab-name column. The other seven must stay in the same order
        /// as Roles, or the headers will name the wrong checkbox columns.
        /// </summary>
        private static readonly string[] HeaderLabels =
        {
            "NaamTabbladLabel",
            "RolDoctor",
            "RolPatient",
            "RolVertrouwensPersoon",
            "RolZorgteam",
            "RolVerpleegkundige",
            "RolMaatschapelijkWerker",
            "RolExterneApotheker",
        };

        /// <summary>
        /// Sets the order of the checkbox cells in each row, with one cell per entry.
        /// </summary>
        private static readonly string[] Roles =
        {
            ARTS,
            PATIENT,
            VERTROUWENSPERSOON,
            ZORGTEAM,
            EXTERNE_VERPLEEGKUNDIGE,
            MAATSCHAPPELIJK_WERKER,
            APOTHEKER,
        };

        [Inject]
        private IToastService toastService { get; set; }

        [Inject]
        private AppState AppState { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IStringLocalizer<AppResources> translator { get; set; }

        [Inject]
        private IDossierService DossierService { get; set; }

        /// <summary>
        /// Starts as true, so the first render, before OnInitializedAsync finishes its fetch,
        /// passes the loading state.
        /// </summary>
        public bool IsBusy { get; set; } = true;
        private List<DossierOnderdeel> DossierOnderdelen = new List<DossierOnderdeel>();
        /// <summary>
        /// Holds pending toggles, at most one per dossier part and role. Item3 is the access the
        /// loaded data shows at click time: true means the save removes the right, and false means
        /// it grants it.
        /// </summary>
        private HashSet<Tuple<DossierOnderdeel, string, bool>> ChangedDossiers = new HashSet<Tuple<DossierOnderdeel, string, bool>>();
        /// <summary>
        /// Set when a call of the current save or its reload fails, so no success is shown.
        /// </summary>
        private bool SaveFailed;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "admintable");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, ScopeAttribute);
            builder.OpenElement(5, "h3");
            builder.AddAttribute(6, ScopeAttribute);
            builder.AddContent(7, translator["ConfiguratieToegangsrechtenLabel"]);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "table");
            builder.AddAttribute(9, ScopeAttribute);

            builder.OpenElement(10, "thead");
            builder.AddAttribute(11, ScopeAttribute);
            builder.OpenElement(12, "tr");
            builder.AddAttribute(13, ScopeAttribute);
            foreach (string label in HeaderLabels)
            {
                builder.OpenElement(14, "th");
                builder.AddAttribute(15, ScopeAttribute);
                // Cast to MarkupString, so the translated header text is written as HTML rather
                // than as encoded text.
                builder.AddContent(16, (MarkupString)translator[label].ToString());
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "tbody");
            builder.AddAttribute(18, ScopeAttribute);
            // The rows are handed to Loading as its child content, together with IsBusy.
            builder.OpenComponent<Loading>(19);
            builder.AddAttribute(20, "IsLoading", IsBusy);
            builder.AddAttribute(21, "IsListItem", true);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildRows);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // The button exists only while toggles are pending, so clicking the same cells again
            // to cancel every toggle removes it.
            if (ChangedDossiers.Any())
            {
                builder.OpenElement(23, "button");
                builder.AddAttribute(24, "type", "button");
                builder.AddAttribute(25, "class", "btn btn-primary submitbtn");
                builder.AddAttribute(26, "aria-label", translator["WijzigingenOpslaanLabel"]);
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateAccessRights));
                builder.AddAttribute(28, ScopeAttribute);
                builder.AddContent(29, translator["WijzigingenOpslaanLabel"]);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void BuildRows(RenderTreeBuilder builder)
        {
            // When no parts are loaded, for example after a failed fetch or while ReloadData has
            // just emptied the list, a single row shows the no-data label instead.
            if (DossierOnderdelen.Any())
            {
                foreach (DossierOnderdeel pagina in DossierOnderdelen)
                {
                    builder.OpenElement(0, "tr");
                    builder.AddAttribute(1, ScopeAttribute);
                    builder.OpenElement(2, "th");
                    builder.AddAttribute(3, ScopeAttribute);
                    // The first cell of each row holds the tab title taken from the part's Id. One
                    // checkbox cell per role follows it.
                    builder.AddContent(4, GetTitleForPage.ExtractTabblad(pagina.Id));
                    builder.CloseElement();
                    foreach (string role in Roles)
                    {
                        BuildAccessCell(builder, pagina, role);
                    }
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(5, "tr");
                builder.AddAttribute(6, ScopeAttribute);
                builder.OpenElement(7, "td");
                builder.AddAttribute(8, ScopeAttribute);
                builder.AddContent(9, translator["GeenGegevensBeschikbaarLabel"]);
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private void BuildAccessCell(RenderTreeBuilder builder, DossierOnderdeel pagina, string role)
        {
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, ScopeAttribute);
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            // The checked state comes only from the loaded rights entries, which clicks do not
            // change.
            builder.AddAttribute(4, "checked", IsPageAccessibleForUser(pagina, role));
            // The access state is read again at click time from the unchanged loaded data, so it
            // is the access before the click. AccessToPageChanged and UpdateAccessRights rely on
            // this meaning.
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => AccessToPageChanged(pagina, IsPageAccessibleForUser(pagina, role), role)));
            builder.AddAttribute(6, ScopeAttribute);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Without a current admin user, the browser is sent to the admin login with a forced
            // full page load, and no data is fetched.
            if (AppState.CurrentAdminUser == null)
            { NavigationManager.NavigateTo("/login?role=admin",true); }
            else { await LoadData(); }
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                DossierOnderdelen = await DossierService.FetchDossierOnderdelenAdmin();
            }
            catch (ServiceException)
            {
                // Setting SaveFailed here lets ReloadData suppress its success toast when the
                // reload after a save fails.
                SaveFailed = true;
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                // Runs however the fetch ends, so the loading state is always cleared.
                IsBusy = false;
            }
        }

        private bool IsPageAccessibleForUser(DossierOnderdeel dossier, string role)
        {
            // A part counts as accessible for a role when any of its rights entries has that
            // RolId.
            return dossier.DossierRechten.Any(x => x.RolId == role);
        }

        private void AccessToPageChanged(DossierOnderdeel dossier, bool changedTo, string changedForRole)
        {
            Tuple<DossierOnderdeel, string, bool> tupleToRemoveOrAdd = new Tuple<DossierOnderdeel, string, bool>(dossier, changedForRole, changedTo);

            // An existing entry is matched on part and role only, whatever its Item3, so a second
            // click on the same cell cancels the first.
            foreach (Tuple<DossierOnderdeel, string, bool> tuple in ChangedDossiers)
            {
                if (tuple.Item1.Equals(dossier) && tuple.Item2.Equals(changedForRole))
                {
                    // Returning right after Remove is needed, because enumerating a HashSet
                    // further after changing it throws. For example, clicking ARTS on a part ARTS
                    // can open adds (part, ARTS, true), and clicking it again finds and removes
                    // that entry, leaving nothing pending.
                    ChangedDossiers.Remove(tuple);
                    return;
                }
            }
            ChangedDossiers.Add(tupleToRemoveOrAdd);
        }

        private async Task UpdateAccessRights()
        {
            if (ChangedDossiers.Any())
            {
                // The pending edits are taken out before the first call, so a click during the save
                // neither changes the set being sent nor sends it twice.
                var changes = ChangedDossiers;
                ChangedDossiers = new HashSet<Tuple<DossierOnderdeel, string, bool>>();
                SaveFailed = false;
                // The calls run one after another. A failing call only sets SaveFailed and shows
                // an error, so the later changes are still sent.
                foreach (Tuple<DossierOnderdeel, string, bool> changedDossier in changes)
                {
                    // Item3 false means the role had no access when the cell was clicked, so this
                    // change grants access.
                    if (!changedDossier.Item3)
                    {
                        await AllowAccessToPage(changedDossier.Item1, changedDossier.Item2);
                    }
                    else
                    {
                        await RemoveAccessToPage(changedDossier.Item1, changedDossier.Item2);
                    }
                }
                await ReloadData();
                // Any toggles clicked while the save or the reload was running are discarded here
                // as well.
                ChangedDossiers = new HashSet<Tuple<DossierOnderdeel, string, bool>>();
            }
        }

        private async Task RemoveAccessToPage(DossierOnderdeel dossier, string role)
        {
            // Only reached for toggles whose Item3 was true, so the part had a rights entry for
            // the role at click time. Without one, this throws ArgumentException, which is not
            // caught here.
            string dossierrechtenId = FindIdOfDossierAndRole(dossier, role);
            var resultaat = await DossierService.RemoveAccessToPage(dossierrechtenId);
            // A false result counts as a failed call.
            if (!resultaat)
            {
                SaveFailed = true;
                toastService.ShowError(translator["ErGingIetsMisLabel"]);
            }
        }

        private async Task AllowAccessToPage(DossierOnderdeel dossier, string role)
        {
            try
            {
                // Part Id "ABC" and role "ARTS" give "ABC__ARTS". With a 36-character part Id and
                // role "PATIENT", the result is 45 characters and is cut to 40 below, ending in
                // "__PAT".
                string id = dossier.Id + "__" + role;
                DossierRechten dossierRechten = new()
                {
                    LastModificationDate = DateTime.Now,
                    CreationDate = dossier.CreationDate,
                    Division = dossier.Division,
                    Type = "DossierRechtenDTO",
                    DossieronderdeelId = dossier.Id,
                    RolId = role,
                    Id = id.Length > 40 ? id.Substring(0, 40) : id,
                };
                await DossierService.AllowAccessToPage(dossierRechten);
            }
            catch (ServiceException)
            {
                SaveFailed = true;
                toastService.ShowError(translator["ErGingIetsMisError"]);
            }
        }

        private string FindIdOfDossierAndRole(DossierOnderdeel dossier, string role)
        {
            // Find returns the first entry with that RolId, or null when there is none.
            DossierRechten rechten = dossier.DossierRechten.Find(dossierRecht => dossierRecht.RolId == role);

            if (rechten != null)
            {
                return rechten.Id;
            }
            else
            {
                throw new ArgumentException("Er worden geen dossierrechten gevonden voor dossier " + dossier.ToString() + " en rol: " + role);
            }
        }

        private async Task ReloadData()
        {
            ChangedDossiers = new HashSet<Tuple<DossierOnderdeel, string, bool>>();
            // Emptying the list first means the no-data row is what gets rendered inside Loading
            // while the fetch runs.
            DossierOnderdelen = new List<DossierOnderdeel>();
            await LoadData();
            // Renders the reloaded list before any success toast is shown.
            StateHasChanged();
            // Shown once after the reload, only when no call failed.
            if (!SaveFailed)
            {
                toastService.ShowSuccess(translator["UpdateSuccesvolLabel"]);
            }
        }
    }
}
