/*
 * Page at /BEHEER/GEBRUIKERSBEHEER that lists administrators in a table with infinite scrolling, a
 * delete button on each row and an AddNewUserForm below. OnInitializedAsync sends a visitor with
 * no CurrentAdminUser to the admin login. Otherwise LoadData fills Administrators with the first
 * batch and records in _hasMoreItems whether more exist. When the sentinel item at the end of the
 * list comes into view, LoadMoreItems fetches further batches and appends them. RemoveAdmin and
 * AdminAddedEvent remove or add single rows in the same list, and IsBusy drives the Loading
 * wrapper around it.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;
using Sve.Blazor.InfiniteScroll.Components;
namespace DorneNo.Web.AdminPages.GebruikersbeheerPage;

[Route("/BEHEER/GEBRUIKERSBEHEER")]
public class GebruikersbeheerPage : ComponentBase
{
    private const string CssScope = "b-87h223hrla";

    [Inject] private IToastService toastService { get; set; }
    [Inject] AppState AppState { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IStringLocalizer<AppResources> translator { get; set; } = null!;
    [Inject]private IAdministratorService AdministratorService  { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }

    /// <summary>
    /// Starts true so the first render, which happens before LoadData completes, passes the loading
    /// state to the Loading wrapper. It stays true when OnInitializedAsync redirects instead of
    /// loading.
    /// </summary>
    public bool IsBusy { get; set; } = true;
    /// <summary>
    /// The rows shown in the table. LoadData replaces the list, LoadMoreItems appends to it, and
    /// the remove and add handlers change it in place.
    /// </summary>
    private List<Administrator> Administrators { get; set; } = new List<Administrator>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "admintable");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, CssScope);
        builder.OpenElement(5, "h3");
        builder.AddAttribute(6, CssScope);
        builder.AddContent(7, translator["GebruikersVoorLabel"]);
        builder.AddContent(8, " ");
        builder.AddContent(9, translator["LORVIREXLabel"]);
        builder.AddContent(10, " ");
        // Empty until a division is chosen; the first render runs before the redirect to the login.
        builder.AddContent(11, AppState.CurrentDivision?.FullName);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "section");
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "header");
        builder.AddAttribute(16, "class", "table");
        builder.AddAttribute(17, CssScope);
        builder.OpenElement(18, "strong");
        builder.AddAttribute(19, CssScope);
        builder.AddContent(20, translator["NaamLabel"]);
        builder.CloseElement();
        builder.OpenElement(22, "strong");
        builder.AddAttribute(23, CssScope);
        builder.AddContent(24, translator["VoornaamLabel"]);
        builder.CloseElement();
        builder.OpenElement(26, "strong");
        builder.AddAttribute(27, CssScope);
        builder.AddContent(28, translator["GebruikersrollenLabel"]);
        builder.CloseElement();
        builder.OpenElement(30, "strong");
        builder.AddAttribute(31, CssScope);
        builder.AddContent(32, translator["ActieLabel"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(34, "ul");
        builder.AddAttribute(35, CssScope);
        builder.OpenComponent<Loading>(36);
        builder.AddAttribute(37, "IsLoading", IsBusy);
        builder.AddAttribute(38, "IsListItem", true);
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // InfiniteScroll and its sentinel are rendered only when there is at least one row, so
            // LoadMoreItems is never triggered for an empty list. An empty list shows the no-data
            // item instead.
            if (Administrators.Any())
            {
                contentBuilder.OpenComponent<InfiniteScroll>(40);
                // This must match the id of the list item added after the rows, which is the
                // element watched for coming into view. The callback ignores its bool argument.
                contentBuilder.AddAttribute(41, "ObserverTargetId", "observerTarget");
                contentBuilder.AddAttribute(42, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, (bool e) => LoadMoreItems()));
                contentBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    foreach (var admin in Administrators)
                    {
                        listBuilder.OpenElement(44, "li");
                        listBuilder.AddAttribute(45, "class", "table");
                        listBuilder.AddAttribute(46, CssScope);
                        listBuilder.OpenElement(47, "div");
                        listBuilder.AddAttribute(48, CssScope);
                        listBuilder.AddContent(49, admin.Naam);
                        listBuilder.CloseElement();
                        listBuilder.OpenElement(51, "div");
                        listBuilder.AddAttribute(52, CssScope);
                        listBuilder.AddContent(53, admin.Voornaam);
                        listBuilder.CloseElement();
                        listBuilder.OpenElement(55, "div");
                        listBuilder.AddAttribute(56, CssScope);
                        // Roles are joined with commas and formatted like the checkbox labels, so
                        // roles AB_CD and EF show as ab cd, ef.
                        listBuilder.AddContent(57, string.Join(", ", admin.Roles).ToLower().Replace("_", " "));
                        listBuilder.CloseElement();
                        listBuilder.OpenElement(59, "div");
                        listBuilder.AddAttribute(60, "class", "actions");
                        listBuilder.AddAttribute(61, CssScope);
                        listBuilder.OpenElement(62, "button");
                        listBuilder.AddAttribute(63, "class", "btn btn-outline-danger");
                        // The foreach variable is a fresh variable on each iteration, so each
                        // button removes the administrator of its own row.
                        listBuilder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveAdmin(admin)));
                        listBuilder.AddAttribute(65, CssScope);
                        listBuilder.AddContent(66, translator["VerwijderenLabel"]);
                        listBuilder.CloseElement();
                        listBuilder.CloseElement();
                        listBuilder.CloseElement();
                    }
                    // Sentinel placed after the last row; when it scrolls into view,
                    // ObservableTargetReached is raised.
                    listBuilder.AddMarkupContent(67, $"<li id=\"observerTarget\" class=\"observerTarget\" {CssScope}></li>");
                }));
                contentBuilder.CloseComponent();
                return;
            }

            contentBuilder.OpenElement(68, "li");
            contentBuilder.AddAttribute(69, CssScope);
            contentBuilder.AddContent(70, translator["GeenGegevensBeschikbaarLabel"]);
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<AddNewUserForm>(72);
        // A plain Action delegate, invoked by the child after a successful add.
        builder.AddAttribute(73, "AdminAdded", new Action<Administrator>(AdminAddedEvent));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        if (AppState.CurrentAdminUser == null)
        {
            // forceLoad true makes the browser load the login URL in full instead of routing
            // inside the app. No data is fetched and IsBusy stays true.
            NavigationManager.NavigateTo("/login?role=admin", true);
        }
        else
        {
            await LoadData();
        }

    }
    
    private bool _hasMoreItems;
    /// <summary>
    /// Fetches the first batch and replaces Administrators with it. Only a ServiceException is
    /// turned into a toast; other exceptions propagate. IsBusy is cleared in the finally block
    /// either way.
    /// </summary>
    async Task LoadData()
    {
        try
        {
             IsBusy = true;
            var result = await AdministratorService.FetchAdministrator();
            _hasMoreItems = result.HasMore;
            Administrators = result.Payload;
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
        }
    }
    
    private async Task LoadMoreItems()
    {
        // Nothing is fetched once the last response said no more items exist. _hasMoreItems is
        // false until LoadData sets it.
        if (!_hasMoreItems) return;
        try
        {

            // Builds the ids of all loaded rows into one string, each followed by a semicolon: ids
            // a and b become a;b;. It is passed to LoadMore together with 50.
            string ids = Administrators.Select(c => c.Id).Aggregate(string.Empty,
                (current, id) => $"{current}{id};");

            var items = await AdministratorService.LoadMore(50,ids);

            _hasMoreItems = items.HasMore;
            // New items are appended to the existing list rather than replacing it, so rows
            // already on screen are kept.
            Administrators.AddRange(items.Payload);
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
    }
    
    private async Task RemoveAdmin(Administrator admin)
    {
       // Opens the browser's confirm dialog with the translated text, which is formatted with the
       // admin's FullName as argument {0}. Only an OK answer continues.
       if(await JsRuntime.InvokeAsync<bool>("confirm", string.Format(translator["AdminVerwijderenCheckLabel"], admin.FullName)))
        {
           // The row is removed locally only when the service returns true, and Remove matches the
           // same instance that was rendered. Otherwise an error toast is shown and the row stays.
           if (await AdministratorService.RemoveAdministrator(admin.Id))
           {
               Administrators.Remove(admin);
           }
           else
           {
               toastService.ShowError(translator["ErGingIetsMisError"]);
           }
        }
    }

    /// <summary>
    /// Called from the submit handler of the child, outside this component's event flow, so
    /// StateHasChanged is needed to show the new row.
    /// </summary>
    private void AdminAddedEvent(Administrator administrator)
    {
        Administrators.Add(administrator);
        StateHasChanged();
    }
}
