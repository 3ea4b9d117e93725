/*
 * Shows a patient picker for the signed-in user and opens the chosen patient's dossier. On start
 * it clears the current patient, redirects to /login when there is no user, fetches the user again
 * and then loads patients 40 at a time as the list is scrolled. A non-empty query replaces the
 * list with search results and stops paging until the query is cleared. Clicking a card stores the
 * patient, fetches its dossier sections, builds the menu and goes to the dashboard. Refusals go
 * through HandleError, which can lead to a break-the-glass request and a second selection attempt.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;
using Radzen;
using Radzen.Blazor;
using Sve.Blazor.InfiniteScroll.Components;
using System.Globalization;
using System.Linq.Expressions;
using Task = System.Threading.Tasks.Task;

namespace DorneNo.Web.Pages.LoginPage;

[Route("/SELECTPATIENT")]
public class DoctorLogin : ComponentBase
{
    /// <summary>
    /// Attribute name added to every element and to the raw br markup, so the scoped CSS rules for
    /// this component match them.
    /// </summary>
    private const string ScopeAttribute = "b-kz70ycjlh8";

    [Inject] private DialogService _dialogService { get; set; }

    [Inject] IToastService _toastService { get; set; }

    [Inject] private IStringLocalizer<AppResources> _translator { get; set; }

    [Inject] private Routing _routing { get; set; }

    [Inject] private AppState _appState { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private IWebDossierService _webDossierService { get; set; }

    [Inject] private IPatientService _patientService { get; set; }

    [Inject] private IBreakTheGlassService _breakTheGlassService { get; set; }

    [Inject] private IUserService _userService { get; set; }

    /// <summary>
    /// Bound to the number input. An empty or whitespace value means browsing by pages; any other
    /// value means search mode, in which LoadPatients does nothing.
    /// </summary>
    private string SearchQuery { get; set; } = "";

    /// <summary>
    /// Passed negated to Loading as IsLoading, so false shows the loading indicator instead of the
    /// list.
    /// </summary>
    private bool IsPatientsListVisible { get; set; }
    /// <summary>
    /// Blocks overlapping LoadPatients calls, for example when the scroll observer fires again
    /// while a page is still being fetched.
    /// </summary>
    private bool IsSearching { get; set; }
    /// <summary>
    /// Set from the page's HasMore flag and reset by SearchPatients. While true, scrolling loads
    /// nothing more.
    /// </summary>
    private bool HasLoadedAllPatients { get; set; }

    private bool IsSearchQueryUpdated { get; set; }

    /// <summary>
    /// Holds the pages loaded so far, or the search results. It is shown sorted by FullName, not in
    /// arrival order.
    /// </summary>
    private List<FullPatient> Patients { get; set; } = new();

    /// <summary>
    /// One request object shared by every break-the-glass dialog. Its Reason is not cleared here,
    /// so a reopened dialog shows the last text typed.
    /// </summary>
    private BreakTheGlassRequest BreakTheGlassRequest { get; set; } = new();

    /// <summary>
    /// Builds the markup by hand with fixed sequence numbers per call site, which the renderer uses
    /// to diff one render against the next.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "searchform");
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "label");
        builder.AddAttribute(4, "for", "insz");
        builder.AddAttribute(5, ScopeAttribute);
        builder.AddContent(6, _translator["VoerInszInLabel"].Value);
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "searchinput");
        builder.AddAttribute(9, ScopeAttribute);

        builder.OpenElement(10, "input");
        builder.AddAttribute(11, "type", "number");
        builder.AddAttribute(12, "class", "form-control");
        builder.AddAttribute(13, "aria-label", "INSZ");
        builder.AddAttribute(14, "id", "insz");
        builder.AddAttribute(15, "placeholder", "INSZ");
        builder.AddAttribute(16, "value", BindConverter.FormatValue(SearchQuery, CultureInfo.InvariantCulture));
        // The binder writes SearchQuery on change, not on each keystroke. SetUpdatesAttributeName
        // tells the renderer that this event updates the value attribute.
        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => SearchQuery = value, SearchQuery, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(18, ScopeAttribute);
        builder.CloseElement();

        builder.AddMarkupContent(19, "\n");

        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "type", "submit");
        builder.AddAttribute(22, "class", "btn btn-secondary");
        builder.AddAttribute(23, "aria-label", _translator["ZoekLabel"].Value);
        builder.AddAttribute(24, "value", _translator["ZoekLabel"].Value);
        // The click runs SearchPatients. The component re-renders when the returned task
        // completes.
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchPatients));
        builder.AddAttribute(26, ScopeAttribute);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // The list is built as Loading's child content. While IsPatientsListVisible is false, for
        // example during a search, the indicator shows instead.
        builder.OpenComponent<Loading>(27);
        builder.AddAttribute(28, "IsLoading", !IsPatientsListVisible);
        builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildPatientList);
        builder.CloseComponent();
    }

    /// <summary>
    /// With patients present, the cards are wrapped in InfiniteScroll, which watches the element
    /// with id observerTarget. With none, including after a failed load or an empty search, a
    /// no-results paragraph is shown.
    /// </summary>
    private void BuildPatientList(RenderTreeBuilder builder)
    {
        if (Patients != null && Patients.Count > 0)
        {
            builder.OpenComponent<InfiniteScroll>(0);
            builder.AddAttribute(1, "ObserverTargetId", "observerTarget");
            // The bool argument is ignored. LoadPatients itself decides whether another page may
            // load.
            builder.AddAttribute(2, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => LoadPatients()));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildPatientCards);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(4, "p");
        builder.AddAttribute(5, "class", "niets-gevonden");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddContent(7, _translator["GeenZoekResultatenLabel"].Value);
        builder.CloseElement();
    }

    /// <summary>
    /// The observer target is placed after the list, so scrolling past the last card asks for the
    /// next page.
    /// </summary>
    private void BuildPatientCards(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "patient-card-list");
        builder.AddAttribute(2, ScopeAttribute);

        // Cards have no keys, so elements are matched by position. A new page that sorts in
        // between older names reuses existing card elements.
        foreach (var patient in Patients.OrderBy(x => x.FullName))
        {
            builder.OpenElement(3, "li");
            builder.AddAttribute(4, ScopeAttribute);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "wgkcard clickable max-height");
            // Each foreach iteration has its own patient variable, so every card's handler selects
            // the patient of that card.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetPatient(patient)));
            builder.AddAttribute(8, ScopeAttribute);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "grid-container");
            builder.AddAttribute(11, ScopeAttribute);

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, ScopeAttribute);
            builder.OpenElement(14, "strong");
            builder.AddAttribute(15, ScopeAttribute);
            builder.AddContent(16, _translator["NaamLabel"].Value);
            builder.CloseElement();
            builder.OpenElement(17, "p");
            builder.AddAttribute(18, "class", "voornaam");
            builder.AddAttribute(19, ScopeAttribute);
            builder.AddContent(20, patient.Voornaam);
            builder.CloseElement();
            builder.OpenElement(21, "p");
            builder.AddAttribute(22, ScopeAttribute);
            builder.AddContent(23, patient.Naam);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "date-of-birth");
            builder.AddAttribute(26, ScopeAttribute);
            builder.OpenElement(27, "strong");
            builder.AddAttribute(28, ScopeAttribute);
            builder.AddContent(29, _translator["GeboortedatumLabel"].Value);
            builder.CloseElement();
            builder.OpenElement(30, "p");
            builder.AddAttribute(31, ScopeAttribute);
            // Uses the invariant culture with a fixed pattern, so 5 March 1980 shows as 05/03/1980
            // whatever the UI culture.
            builder.AddContent(32, patient.Geboortedatum.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "adres");
            builder.AddAttribute(35, ScopeAttribute);
            builder.OpenElement(36, "strong");
            builder.AddAttribute(37, ScopeAttribute);
            builder.AddContent(38, _translator["DomicilieadresLabel"].Value);
            builder.CloseElement();
            builder.OpenElement(39, "section");
            builder.AddAttribute(40, ScopeAttribute);
            builder.OpenElement(41, "span");
            builder.AddAttribute(42, ScopeAttribute);
            // Null-conditional access means a patient without an address or country renders empty
            // spans instead of failing.
            builder.AddContent(43, patient?.Adres?.FullAddress);
            builder.CloseElement();
            builder.AddMarkupContent(44, "<br " + ScopeAttribute + ">");
            builder.OpenElement(45, "span");
            builder.AddAttribute(46, ScopeAttribute);
            builder.AddContent(47, patient?.Adres?.Postcode);
            builder.AddContent(48, " ");
            builder.AddContent(49, patient?.Adres?.Gemeente);
            builder.CloseElement();
            builder.AddMarkupContent(50, "<br " + ScopeAttribute + ">");
            builder.OpenElement(51, "span");
            builder.AddAttribute(52, ScopeAttribute);
            builder.AddContent(53, patient?.Adres?.Land?.Beschrijving);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        // Empty paragraph that InfiniteScroll observes. Its id must match ObserverTargetId above.
        builder.OpenElement(54, "p");
        builder.AddAttribute(55, "id", "observerTarget");
        builder.AddAttribute(56, ScopeAttribute);
        builder.CloseElement();
    }

    /// <summary>
    /// The current patient is cleared before the user check, so an earlier selection is dropped
    /// even when the page redirects.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _appState.SetCurrentPatient(null);
        _appState.SetPageTitle(_translator["PatientzoekenMenu"]);
        if (_appState.CurrentUser == null)
        {
            // forceLoad reloads the app at the login page rather than routing inside it.
            _navigationManager.NavigateTo("/login", true);
            return;
        }

        await LoadData();
    }

    /// <summary>
    /// Runs only from initialisation. Refreshing the user must succeed before the first page of
    /// patients is requested.
    /// </summary>
    private async Task LoadData()
    {
        try
        {

            // The user object is fetched again before the list loads. If that fails, the patients
            // are not loaded, and the empty list replaces the loading indicator.
            _appState.SetCurrentUser(await _userService.FetchUserObject());
            // Re-renders with the updated user before the patient request starts.
            StateHasChanged();
        }
        catch (ServiceException ex)
        {
            // Set before HandleError so the indicator gives way to the empty list. No patient is
            // passed, so the dialog offers no break-the-glass button.
            IsPatientsListVisible = true;
            await HandleError(ex);
            return;
        }

        await LoadPatients();
    }

    private async Task LoadPatients()
    {
        // Returns when everything is loaded, when a query is active (search results own the list)
        // or when a load is already running.
        if (HasLoadedAllPatients || !String.IsNullOrWhiteSpace(SearchQuery) || IsSearching)
            return;

        IsSearching = true;

        try
        {
            // Joins the INSZ of the loaded patients, each followed by a semicolon. For example, A
            // and B give "A;B;", and an empty list gives an empty string.
            string exclusionIds = Patients.Select(c => c.Insz).Aggregate(String.Empty, (current, id) => current + id + ";");
            // Requests up to 40 patients per page; false asks for patients in care.
            var patients = await _patientService.PatientsList(40, exclusionIds, false);
            // A search run meanwhile has replaced the list, so this page is dropped.
            if (!String.IsNullOrWhiteSpace(SearchQuery))
                return;
            // When HasMore is false, later scroll events stop at the guard above.
            HasLoadedAllPatients = !patients.HasMore;
            foreach (var patient in patients.Payload)
            {
                Patients.Add(patient);
            }
        }
        catch (ServiceException )
        {
            // A failed page leaves HasLoadedAllPatients unchanged, so the next scroll to the end
            // tries again.
            _toastService.ShowError(_translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            // Runs on every path, including the early return after a search, so the indicator is
            // hidden and the guard is released.
            IsPatientsListVisible = true;
            IsSearching = false;

        }
    }

    /// <summary>
    /// Hides the list, forgets any earlier end of paging and empties the list, then fills it by
    /// search or by page loading.
    /// </summary>
    private async Task SearchPatients()
    {
        IsPatientsListVisible = false;
        HasLoadedAllPatients = false;

        // Cleared before branching, so clearing the query restarts paging from the first page with
        // an empty exclusion string.
        Patients.Clear();
        if (!String.IsNullOrWhiteSpace(SearchQuery))
        {
            try
            {
                // Search results arrive all at once. No paging follows, because LoadPatients
                // returns while the query is non-empty.
                var searchResult = await _patientService.SearchPatients(SearchQuery);
                foreach(var res in searchResult)
                {
                    Patients.Add(res);
                }
            }
            catch (ServiceException _)
            {
                _toastService.ShowError(_translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                IsPatientsListVisible = true;
            }
        }
        else
        {
            // If a page load is still running, this call returns at once. The running load then
            // fills the emptied list, and its finally makes the list visible again.
            await LoadPatients();
        }
    } 

    /// <summary>
    /// Runs as async void from the card click and from BreakTheGlass, so neither caller waits for
    /// it. ServiceException refusals are routed to HandleError with the patient.
    /// </summary>
    private async void SetPatient(FullPatient patient)
    {
        
        try
        {
            // Reference comparison: the patient is stored only when it differs from the current
            // one.
            if (_appState.CurrentPatient != patient)
            {
                _appState.SetCurrentPatient(patient);
            }

            // Needs CurrentUser, which initialisation checked and refreshed. The sections fetched
            // depend on the user's role.
            List<DossierOnderdeel> dossierOnderdelen = await _webDossierService.FetchDossierOnderdelen(_appState.CurrentPatient.Insz, _appState.CurrentUser.Role);
            
            _routing.CreateMenu(dossierOnderdelen);
            // Relative path, resolved against the app's base URI.
            _navigationManager.NavigateTo("dashboard");
        }
        catch (ServiceException ex)
        {
            await HandleError(ex, patient);
        }
    }
    
    /// <summary>
    /// patient is null when the user fetch failed. In that case the refusal dialog offers no way to
    /// break the glass.
    /// </summary>
    private async Task HandleError(ServiceException exception, FullPatient patient = null)
    {
        // Missing consent only shows a toast and offers no override.
        if (exception.Message == "NoConsent")
        {
            _toastService.ShowError(_translator["GeenInformedConsent"]);
            return;
        }

        // Only these three refusals open the dialog that offers break-the-glass. Any other
        // ServiceException message gets the general error toast.
        if (new[] { "NoTherapeuticRelation", "ExclusionFound", "AuthorisationError" }.Contains(exception.Message))
        {
            string message;
            switch (exception.Message)
            {
                case "NoTherapeuticRelation":
                    message = _translator["GeenTherapeutischeRelatie"];
                    break;
                case "ExclusionFound":
                    message = _translator["ExplicieteUitsluiting"];
                    break;
                case "AuthorisationError":
                    message = _translator["AuthorisatieError"];
                    break;
                // Never runs, because the Contains check admits only the three messages handled
                // above.
                default:
                    message = "";
                    break;
            }

            // The dialog title is always the authorisation-error text; the body shows the specific
            // reason. Ok closes with true and break the glass closes with false.
            var breakTheGlass = await _dialogService.OpenAsync(_translator["AuthorisatieError"],
                ds => builder =>
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, ScopeAttribute);

                    builder.OpenElement(2, "p");
                    builder.AddAttribute(3, "Style", "margin-bottom: 1rem");
                    builder.AddAttribute(4, ScopeAttribute);
                    builder.AddContent(5, message);
                    builder.CloseElement();

                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "row");
                    builder.AddAttribute(8, ScopeAttribute);
                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "col-md-12");
                    builder.AddAttribute(11, ScopeAttribute);

                    builder.OpenComponent<RadzenButton>(12);
                    builder.AddAttribute(13, "Text", "Ok");
                    builder.AddAttribute(14, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(true)));
                    builder.AddAttribute(15, "Style", "margin-bottom: 10px; width: 150px");
                    builder.CloseComponent();

                    builder.AddMarkupContent(16, "\n");

                    // Break-the-glass is offered only for a patient; a failed user fetch has none.
                    if (patient != null)
                    {
                    builder.OpenComponent<RadzenButton>(17);
                    builder.AddAttribute(18, "Text", _translator["BreakTheGlassLabel"].Value);
                    builder.AddAttribute(19, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                    builder.AddAttribute(20, "ButtonStyle", ButtonStyle.Secondary);
                    builder.AddAttribute(21, "Style", "margin-bottom: 10px; width: 200px");
                    builder.CloseComponent();
                    }

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            );

            // Only a boolean false, from the break-the-glass button, continues. Ok or any other
            // close result ends here.
            if (breakTheGlass is bool and false)
            {
                await BreakTheGlass(patient);
            }
        }
        else
        {
            _toastService.ShowError(_translator["ErGingIetsMisOphalenDataError"]);
        }
    }

    /// <summary>
    /// Asks for a reason in a validated form. If the form is submitted for a known patient, it
    /// requests break-the-glass access and, when granted, selects the patient again.
    /// </summary>
    private async Task BreakTheGlass(FullPatient? patient)
    {
        var submit = await _dialogService.OpenAsync("Break The Glass",
            ds => builder =>
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, ScopeAttribute);

                builder.OpenComponent<RadzenTemplateForm<BreakTheGlassRequest>>(2);
                builder.AddAttribute(3, "Data", BreakTheGlassRequest);
                // The template form raises Submit only when its validators pass. Then the dialog
                // closes with true.
                builder.AddAttribute(4, "Submit", EventCallback.Factory.Create<BreakTheGlassRequest>(this, () => ds.Close(true)));
                builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenElement(0, "p");
                    form.AddAttribute(1, "Style", "margin-bottom: 1rem");
                    form.AddAttribute(2, ScopeAttribute);
                    form.AddContent(3, _translator["BreakTheGlassLabel"].Value);
                    form.AddContent(4, "?");
                    form.CloseElement();

                    form.OpenElement(5, "p");
                    form.AddAttribute(6, ScopeAttribute);

                    form.OpenElement(7, "label");
                    form.AddAttribute(8, "for", "breaktheglassreason");
                    form.AddAttribute(9, ScopeAttribute);
                    form.AddContent(10, _translator["BreakTheGlassReason"].Value);
                    form.CloseElement();

                    form.OpenComponent<RadzenTextBox>(11);
                    form.AddAttribute(12, "Name", "Reason");
                    form.AddAttribute(13, "id", "breaktheglassreason");
                    form.AddAttribute(14, "Value", BreakTheGlassRequest.Reason);
                    form.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => BreakTheGlassRequest.Reason = value));
                    // The expression gives the form's edit context an identifier for the bound
                    // Reason field.
                    form.AddAttribute(16, "ValueExpression", (Expression<Func<string>>)(() => BreakTheGlassRequest.Reason));
                    form.CloseComponent();

                    // Together with the next validator, this limits Reason to 10 to 100
                    // characters. For example, a 9-character reason blocks submission and a
                    // 10-character one passes.
                    form.OpenComponent<RadzenLengthValidator>(17);
                    form.AddAttribute(18, "Component", "Reason");
                    form.AddAttribute(19, "Min", (int?)10);
                    form.AddAttribute(20, "Text", _translator["OngeldigeReden"].Value);
                    form.CloseComponent();

                    form.OpenComponent<RadzenLengthValidator>(21);
                    form.AddAttribute(22, "Component", "Reason");
                    form.AddAttribute(23, "Max", (int?)100);
                    form.AddAttribute(24, "Text", _translator["OngeldigeReden"].Value);
                    form.CloseComponent();

                    form.CloseElement();

                    form.OpenElement(25, "div");
                    form.AddAttribute(26, "class", "row");
                    form.AddAttribute(27, ScopeAttribute);
                    form.OpenElement(28, "div");
                    form.AddAttribute(29, "class", "col-md-12");
                    form.AddAttribute(30, ScopeAttribute);

                    form.OpenComponent<RadzenButton>(31);
                    form.AddAttribute(32, "ButtonType", ButtonType.Submit);
                    form.AddAttribute(33, "Text", "Ok");
                    form.AddAttribute(34, "Style", "margin-bottom: 10px; width: 150px");
                    form.CloseComponent();

                    form.AddMarkupContent(35, "\n");

                    form.OpenComponent<RadzenButton>(36);
                    form.AddAttribute(37, "Text", "Cancel");
                    // Cancel closes with false, so no request is sent.
                    form.AddAttribute(38, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => ds.Close(false)));
                    form.AddAttribute(39, "ButtonStyle", ButtonStyle.Secondary);
                    form.AddAttribute(40, "Style", "margin-bottom: 10px; width: 150px");
                    form.CloseComponent();

                    form.CloseElement();
                    form.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }
        );

        // Proceeds only on a true close from a valid submit, and only with a patient to request
        // access for.
        if (submit is bool and true && patient != null)
        {
            // The reason is read from the shared request object that the text box updated.
            var result = await _breakTheGlassService.RequestBreakTheGlass(patient?.Insz, BreakTheGlassRequest.Reason);
            if (!result.HasError)
            {
                // On success the selection is retried, which fetches the dossier sections again. A
                // refusal leads back into HandleError, and an error result gets the general error
                // toast.
                SetPatient(patient);
            }
            else
            {
                // A failed request gets this general error toast. The patient is not selected.
                _toastService.ShowError(_translator["ErGingIetsMisError"]);
            }
        }
    }
}
