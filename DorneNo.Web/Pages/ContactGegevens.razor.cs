/*
 * Shows the current patient's contacts as up to three tabs: department contacts, the patient's
 * contact persons and external care providers. Each tab appears only when its AppState visibility
 * flag is set. A tab click clears Contacts, sets the page title, fetches that tab's data into its
 * cache field when the cache lacks it, and maps the cache into ContactPerDivisionForView cards.
 * BuildRenderTree lists those cards inside a Loading component. The _tabBuilds counter lets a
 * build drop its results when a later click overtook its fetch, and a change of access rights on a
 * card refetches the contact persons.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/CONTACTGEGEVENS_LORVIREX")]
public class ContactGegevens : ComponentBase
{
    [Inject] private WebAssemblyHostConfiguration _configuration { get; set; }
    [Inject] private IDossierService _dossierService { get; set; }
    [Inject] private IToastService toastService { get; set; }
    [Inject] private IStringLocalizer<AppResources> translator { get; set; }
    /// <summary>
    /// Supplies the visibility flags, CurrentUser, CurrentPatient (whose Insz keys every fetch) and
    /// SetPageTitle.
    /// </summary>
    [Inject] private Common.AppState AppState { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IContactPersonenService ContactpersonenService { get; set; }
    [Inject] private IExterneHulpverlenerService ExterneHulpverlenersService { get; set; }
    [Inject] private IDepartementService DepartmentService { get; set; }

    /// <summary>
    /// Set in OnInitializedAsync and used both as the first tab's label and as the page title when
    /// that tab is built.
    /// </summary>
    private string ContactgegevensLabel { get; set; }
    /// <summary>
    /// Starts true so the first render shows the loading state until the first tab's fetch ends, or
    /// until LoadFirstTab finds no visible tab.
    /// </summary>
    public bool IsBusy { get; set; } = true;

    /// <summary>
    /// Holds the cards of the tab being shown; every Construct method clears it before refilling
    /// it.
    /// </summary>
    private List<ContactPerDivisionForView> Contacts = new List<ContactPerDivisionForView>();

    /// <summary>
    /// Each cache stays null until its first fetch succeeds; a fetch that throws ServiceException
    /// leaves the previous value in place.
    /// </summary>
    private ContactPersonen _patientContactsCache;
    private DepartementOverview _lorvirexContactsCache;
    private ExterneHulpverlener _externalContactsCache;

    /// <summary>
    /// Counts the tab builds started. A build whose fetch returns after a later build started adds
    /// nothing, so a slow fetch cannot mix its cards into the tab clicked since.
    /// </summary>
    private int _tabBuilds;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // All three radio inputs share the name "contact-pagina", so the browser keeps only one
        // checked; the tab switch itself runs from each label's onclick.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "tabpanel");

        if (AppState.ContactGegevensLORVIREXZichtbaar)
        {
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "radio");
            builder.AddAttribute(4, "id", "radio-lorvirex");
            builder.AddAttribute(5, "name", "contact-pagina");
            // The department tab comes first in LoadFirstTab, so whenever it is visible it is the
            // tab opened on load.
            builder.AddAttribute(6, "checked", true);
            builder.CloseElement();
            builder.OpenElement(7, "label");
            builder.AddAttribute(8, "for", "radio-lorvirex");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConstructContactsLORVIREX));
            builder.AddContent(10, ContactgegevensLabel);
            builder.CloseElement();
        }

        if (AppState.ContactpersonenZichtbaar)
        {
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "type", "radio");
            builder.AddAttribute(13, "id", "radio-private");
            builder.AddAttribute(14, "name", "contact-pagina");
            // Checked only when the department tab is hidden, which is exactly when LoadFirstTab
            // opens this tab.
            builder.AddAttribute(15, "checked", CheckContactpersonen());
            builder.CloseElement();
            builder.OpenElement(16, "label");
            builder.AddAttribute(17, "for", "radio-private");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConstructContactpersonen));
            builder.AddContent(19, translator["ContactPersonenLabel"].Value);
            builder.CloseElement();
        }

        if (AppState.ExterneHulpVerlenersZichtbaar)
        {
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "type", "radio");
            builder.AddAttribute(22, "id", "radio-external");
            builder.AddAttribute(23, "name", "contact-pagina");
            // Checked only when both earlier tabs are hidden, again matching the tab LoadFirstTab
            // opens.
            builder.AddAttribute(24, "checked", CheckExterneHulpverlener());
            builder.CloseElement();
            builder.OpenElement(25, "label");
            builder.AddAttribute(26, "for", "radio-external");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConstructExternalContacts));
            builder.AddContent(28, translator["ExterneHulpVerlenersLabel"].Value);
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenComponent<Loading>(29);
        builder.AddAttribute(30, "IsLoading", IsBusy);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenElement(32, "ul");
            listBuilder.AddAttribute(33, "class", "p-0 contactslist");

            // An empty list shows a single placeholder card, which happens while a fetch runs,
            // after a failed fetch, when the data has no contacts, or when no tab is visible.
            if (Contacts.Any())
            {
                foreach (var division in Contacts)
                {
                    listBuilder.OpenComponent<ContactGegevensCard>(34);
                    listBuilder.AddAttribute(35, "contacts", division);
                    // Each card reports access-rights changes back through ToegangsRechtenUpdated.
                    listBuilder.AddAttribute(36, "onToegangsRechtenChanged", EventCallback.Factory.Create(this, ToegangsRechtenUpdated));
                    listBuilder.CloseComponent();
                }
            }
            else
            {
                listBuilder.OpenElement(37, "li");
                listBuilder.AddAttribute(38, "class", "wgkcard");
                listBuilder.OpenElement(39, "p");
                listBuilder.AddContent(40, translator["GeenContactgegevensBeschikbaarLabel"].Value);
                listBuilder.CloseElement();
                listBuilder.CloseElement();
            }

            listBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FloatingActionButton>(41);
        builder.AddAttribute(42, "CurrentPageTitle", translator["ContactgegevensLabel"].Value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Without a logged-in user the page forces a full reload to /login and loads no data.
        if (AppState.CurrentUser is null)
        {
            NavigationManager.NavigateTo("/login", true);
            return;
        }

        // Combines the translated label, a space and the configured Partner:Name value.
        ContactgegevensLabel = translator["ContactgegevensLabel"] + " " + _configuration["Partner:Name"];
        // LoadFirstTab is async void and not awaited, so initialization finishes and the page
        // first renders with IsBusy still true while data loads.
        LoadFirstTab();
    }

    /// <summary>
    /// After access rights change, the contact-person cache is refetched first. The contact-person
    /// tab, which holds the changed card, is then rebuilt unless another tab was clicked meanwhile.
    /// </summary>
    public async void ToegangsRechtenUpdated()
    {
        // The snapshot is taken before the refetch; ConstructContactpersonen increments the
        // counter itself, so the snapshot only differs if a tab was clicked during the fetch. The
        // refetch always runs, even with a filled cache.
        var build = _tabBuilds;
        await LoadContactpersonen();
        if (build == _tabBuilds)
            await ConstructContactpersonen();
    }

    /// <summary>
    /// Opens the first visible tab in the fixed order department, contact persons, external; with
    /// none visible it only clears IsBusy so the spinner does not stay forever.
    /// </summary>
    private async void LoadFirstTab()
    {
        if (AppState.ContactGegevensLORVIREXZichtbaar)
            await ConstructContactsLORVIREX();
        else if (AppState.ContactpersonenZichtbaar)
            await ConstructContactpersonen();
        else if(AppState.ExterneHulpVerlenersZichtbaar)
            await ConstructExternalContacts();
        else
            IsBusy = false;
    }

    /// <summary>
    /// IsBusy covers the fetch. A ServiceException becomes an error toast and keeps the old cache,
    /// and any other exception escapes. The finally block always clears IsBusy and rerenders.
    /// </summary>
    private async Task LoadContactsLORVIREX()
    {
        try
        {
            IsBusy = true;
            _lorvirexContactsCache = await DepartmentService.FetchDepartementContact(AppState.CurrentPatient.Insz);
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Same pattern for contact persons; ToegangsRechtenUpdated also calls it to refresh after
    /// rights change.
    /// </summary>
    private async Task LoadContactpersonen()
    {
        try
        {
            IsBusy = true;
            _patientContactsCache = await ContactpersonenService.FetchContactPersonen(AppState.CurrentPatient.Insz);
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Same pattern for external care providers.
    /// </summary>
    private async Task LoadContactsExterneHulpverleners()
    {
        try
        {
            IsBusy = true;
            _externalContactsCache = await ExterneHulpverlenersService.FetchExterneHulpverleners(AppState.CurrentPatient.Insz);
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
            StateHasChanged();
        }
    }

    private async Task ConstructExternalContacts()
    {
        // Claims a build number; any later tab click raises _tabBuilds past it.
        var build = ++_tabBuilds;
        // Cleared before any await so cards of the previous tab never show under this tab's title.
        Contacts.Clear();
        AppState.SetPageTitle(translator["ExterneHulpVerlenersLabel"]);

        // Fetches only when nothing is cached or the main-division part is missing; otherwise the
        // cached data is reused.
        if (_externalContactsCache == null || _externalContactsCache.ExternalRescuersForMainDivision == null)
        {
            await LoadContactsExterneHulpverleners();
            // A later click started its own build; adding cards now would mix this tab's data into
            // that one.
            if (build != _tabBuilds) return;
        }

        // Still missing after the fetch means it failed, so the placeholder card is left showing.
        if (_externalContactsCache == null || _externalContactsCache.ExternalRescuersForMainDivision == null) return;

        // The division's display name comes from the shared Divisions list, matched on Name; a
        // division missing from it gets no title.
        Contacts.Add(new ContactPerDivisionForView(Common.AppState.Divisions.FirstOrDefault(x => x.Name == _externalContactsCache.ExternalRescuersForMainDivision.Division)?.FullName, _externalContactsCache.ExternalRescuersForMainDivision.ExternalRescuers.Select(x => new ContactForView { Email = x.Email, Telefoon = x.Telefoon, Gsm = x.Gsm, VoledigeNaam = x.Naam, Functie = x.DienstverleningsType.Omschrijving }).ToList()));

        // Each other division becomes a card even when its provider list is empty, unlike the
        // contact-person tab.
        foreach (var contact in _externalContactsCache.ExternalRescuersForOtherDivisions)
        {
            Contacts.Add(new ContactPerDivisionForView(Common.AppState.Divisions.FirstOrDefault(x => x.Name == contact.Division)?.FullName, contact.ExternalRescuers.Select(x => new ContactForView { Email = x.Email, Telefoon = x.Telefoon, Gsm = x.Gsm, VoledigeNaam = x.Naam, Functie = x.DienstverleningsType.Omschrijving }).ToList()));
        }

        StateHasChanged();
    }

    private async Task ConstructContactpersonen()
    {
        var build = ++_tabBuilds;
        Contacts.Clear();
        AppState.SetPageTitle(translator["ContactPersonenLabel"]);

        if (_patientContactsCache == null || _patientContactsCache.ContactsForMainDivision == null)
        {
            await LoadContactpersonen();
            if (build != _tabBuilds) return;
        }

        if (_patientContactsCache == null || _patientContactsCache.ContactsForMainDivision == null) return;

        // The main-division card is added only when it has contacts.
        if (_patientContactsCache.ContactsForMainDivision.Contacten.Any())
        {
            // Functie is the relation description, plus " (" + EersteContactLabel + ")" for the
            // primary contact. Because && binds tighter than ||, AccessRights is true when Insz is
            // empty, or when a rights record exists with Source not 0. A contact with an Insz and
            // a record whose Source is 0 gets AccessRights false and IsTrustedPerson true. The
            // same contact with no record gets both false.
            Contacts.Add(new ContactPerDivisionForView(Common.AppState.Divisions.FirstOrDefault(x => x.Name == _patientContactsCache.ContactsForMainDivision.Division)?.FullName, _patientContactsCache.ContactsForMainDivision.Contacten.Select(x => new ContactForView
            {
                Email = x.Email,
                Telefoon = x.Telefoon,
                Gsm = x.Gsm,
                VoledigeNaam = x.FullName,
                Functie = (x.RelatieType?.Omschrijving ?? string.Empty) + (x.IsPrimairContact ? " (" + AppResources.EersteContactLabel + ")" : string.Empty),
                Opmerking = x.Opmerking,
                AccessRights = string.IsNullOrEmpty(x.Insz) || x.Toegangsrecht != null && x.Toegangsrecht.Source != 0,
                ManageAccessRights = x.ManageAccessRights,
                IsTrustedPerson = x.Toegangsrecht != null,
                IsTrustedPersonOrig = x.Toegangsrecht != null,
                Insz = x.Insz,
                ToegangsrechtId = x.Toegangsrecht?.Id
            }).ToList()));
        }

        // Divisions without contacts get no card.
        foreach (var contact in _patientContactsCache.ContactsForOtherDivisions)
        {
            if (contact.Contacten.Any())
            {
                Contacts.Add(new ContactPerDivisionForView(Common.AppState.Divisions.FirstOrDefault(x => x.Name == contact.Division)?.FullName, contact.Contacten.Select(x => new ContactForView
                {
                    Email = x.Email,
                    Telefoon = x.Telefoon,
                    Gsm = x.Gsm,
                    VoledigeNaam = x.FullName,
                    Functie = (x.RelatieType?.Omschrijving ?? string.Empty) + (x.IsPrimairContact ? " (" + AppResources.EersteContactLabel + ")" : ""),
                    Opmerking = x.Opmerking,
                    AccessRights = string.IsNullOrEmpty(x.Insz) || x.Toegangsrecht != null && x.Toegangsrecht.Source != 0,
                    ManageAccessRights = x.ManageAccessRights,
                    IsTrustedPerson = x.Toegangsrecht != null,
                    IsTrustedPersonOrig = x.Toegangsrecht != null,
                    Insz = x.Insz,
                    ToegangsrechtId = x.Toegangsrecht?.Id
                }).ToList()));
            }
        }

        StateHasChanged();
    }

    private async Task ConstructContactsLORVIREX()
    {
        var build = ++_tabBuilds;
        Contacts.Clear();
        AppState.SetPageTitle(ContactgegevensLabel);

        // Also refetches when DepartmentsForOtherDivision is empty, so a patient without other
        // divisions is refetched on every visit to this tab.
        if (_lorvirexContactsCache == null || !_lorvirexContactsCache.DepartmentsForOtherDivision.Any())
        {
            await LoadContactsLORVIREX();
            if (build != _tabBuilds) return;
        }

        if (_lorvirexContactsCache == null) return;

        if (_lorvirexContactsCache != null && _lorvirexContactsCache.DepartmentForMainDivision != null)
        {
            // The main card's title and opening hours come from the first contact's department;
            // with no contacts both are null, and the card is still added.
            Contacts.Add(new ContactPerDivisionForView(_lorvirexContactsCache.DepartmentForMainDivision.DepartementContacts.FirstOrDefault()?.Departement.Naam, _lorvirexContactsCache.DepartmentForMainDivision.DepartementContacts.Select(c => new ContactForView { Email = c.Email, Telefoon = c.Telefoon, VoledigeNaam = c.Voornaam + " " + c.Naam, Functie = c.Functie }).ToList(), _lorvirexContactsCache.DepartmentForMainDivision.DepartementContacts.FirstOrDefault()?.Departement.Openingsuren));
        }

        foreach (var contact in _lorvirexContactsCache.DepartmentsForOtherDivision)
        {
            // Other divisions take their title from the shared Divisions list matched on Name, and
            // their opening hours from the first contact's department.
            Contacts.Add(new ContactPerDivisionForView(Common.AppState.Divisions.FirstOrDefault(x => x.Name == contact.Division)?.FullName, contact.DepartementContacts.Select(x => new ContactForView { Email = x.Email, Telefoon = x.Telefoon, VoledigeNaam = x.Voornaam + " " + x.Naam, Functie = x.Functie }).ToList(), contact.DepartementContacts.FirstOrDefault()?.Departement.Openingsuren));
        }

        StateHasChanged();
    }

    private bool CheckExterneHulpverlener()
    {
        // True only when both tabs placed before it are hidden.
        return !AppState.ContactGegevensLORVIREXZichtbaar && !AppState.ContactpersonenZichtbaar;
    }

    private bool CheckContactpersonen()
    {
        // True only when the department tab, the only one placed before it, is hidden.
        return !AppState.ContactGegevensLORVIREXZichtbaar;
    }
}
