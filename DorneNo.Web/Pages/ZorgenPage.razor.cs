using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

/// <summary>
/// Care list with a tab for current care and one for past care. Each tab keeps its own cache of the
/// first page it loaded.
/// </summary>
[Route("/ZORGEN")]
public class ZorgenPage : ComponentBase
{
    [Inject] private IToastService toastService { get; set; }

    [Inject] private IStringLocalizer<AppResources> translator { get; set; }

    [Inject] private AppState AppState { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private IZorgService ZorgService { get; set; }

    private List<FullZorg> Zorgen;

    public bool IsBusy { get; set; } = true;

    private bool _hasMoreItems;

    private bool _onlyCurrentZorgen;

    /// <summary>
    /// These caches hold only the first page from LoadData. Items appended by LoadMoreItems are
    /// never added to them, so switching tabs shows the first page again.
    /// </summary>
    private List<FullZorg> _currentCareCache;

    private List<FullZorg> _historyCareCache;

    private bool _currentCareHasMore, _historyCareHasMore;

    /// <summary>
    /// This is a resource key, not display text. It chooses which empty-list message to show and
    /// changes with the active tab.
    /// </summary>
    private string GeenPeriodeZorgenLabel = "GeenHuidigeZorgenLabel";

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "section");
        __builder.AddAttribute(1, "class", "tabpanel");
        __builder.OpenElement(2, "input");
        __builder.AddAttribute(3, "name", "filter");
        __builder.AddAttribute(4, "type", "radio");
        __builder.AddAttribute(5, "value", "");
        __builder.AddAttribute(6, "id", "filter-huidig");
        __builder.AddAttribute(7, "checked");
        __builder.AddAttribute(8, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(SwitchToCurrentCare)));
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n    ");
        __builder.OpenElement(10, "label");
        __builder.AddAttribute(11, "for", "filter-huidig");
        __builder.AddContent(12, translator["HuidigeZorgenLabel"]);
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n    ");
        __builder.OpenElement(14, "input");
        __builder.AddAttribute(15, "name", "filter");
        __builder.AddAttribute(16, "type", "radio");
        __builder.AddAttribute(17, "value", "");
        __builder.AddAttribute(18, "id", "filter-historisch");
        __builder.AddAttribute(19, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, new System.Func<System.Threading.Tasks.Task>(SwitchToHistoricCare)));
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\r\n    ");
        __builder.OpenElement(21, "label");
        __builder.AddAttribute(22, "for", "filter-historisch");
        __builder.AddContent(23, translator["HistorischeZorgenLabel"]);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(24, "\r\n\r\n");
        __builder.OpenComponent<DorneNo.Web.Shared.LoadingIndicator.Loading>(25);
        __builder.AddAttribute(26, "IsLoading", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(IsBusy));
        __builder.AddAttribute(27, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
            // While Zorgen is null, before the first successful load, nothing is drawn inside the
            // loading indicator.
            if (Zorgen != null)
            {
                if (Zorgen.Count == 0)
                {
                    __builder2.OpenElement(28, "ul");
                    __builder2.OpenElement(29, "li");
                    __builder2.AddAttribute(30, "class", "zorg-card wgkcard");
                    __builder2.OpenElement(31, "header");
                    __builder2.OpenElement(32, "h4");
                    __builder2.AddAttribute(33, "id", "onderwerplabel");
                    __builder2.AddAttribute(34, "class", "text-info font-weight-bold m-0");
                    __builder2.AddContent(35, translator["GeenZorgenLabel"]);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(36, "\r\n                    ");
                    __builder2.OpenElement(37, "div");
                    __builder2.AddAttribute(38, "class", "info");
                    __builder2.OpenElement(39, "span");
                    __builder2.AddAttribute(40, "aria-labelledby", "onderwerplabel infolabel");
                    // Shows the empty-state text for the active tab, chosen through
                    // GeenPeriodeZorgenLabel.
                    __builder2.AddContent(41, translator[GeenPeriodeZorgenLabel]);
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                else
                {
                    __builder2.OpenComponent<Sve.Blazor.InfiniteScroll.Components.InfiniteScroll>(42);
                    __builder2.AddAttribute(43, "ObserverTargetId", "observerTarget");
                    __builder2.AddAttribute(44, "ObservableTargetReached", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, (System.Func<bool, System.Threading.Tasks.Task>)delegate (bool e)
                    {
                        return LoadMoreItems();
                    })));
                    __builder2.AddAttribute(45, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3)
                    {
                        __builder3.OpenElement(46, "ul");
                        __builder3.AddAttribute(47, "class", "p-0");
                        foreach (var item in Zorgen)
                        {
                            __builder3.OpenComponent<DorneNo.Web.Shared.ZorgCard>(48);
                            __builder3.AddAttribute(49, "zorg", item);
                            __builder3.CloseComponent();
                        }
                        __builder3.CloseElement();
                        // This empty paragraph is the element the infinite-scroll observer watches
                        // through ObserverTargetId. When it scrolls into view, the next page is
                        // loaded.
                        __builder3.AddMarkupContent(50, "\r\n                <p id=\"observerTarget\"></p>");
                    });
                    __builder2.CloseComponent();
                }
            }
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(51, "\r\n\r\n");
        __builder.OpenComponent<DorneNo.Web.Shared.FloatingActionButton>(52);
        __builder.AddAttribute(53, "CurrentPageTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(translator["UitZorgMenu"]));
        __builder.CloseComponent();
    }

    /// <summary>
    /// The page title is set before the login check, so it is in place even when the user is sent
    /// to the login page.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppState.SetPageTitle(translator["HuidigeZorgenLabel"]);
        if (AppState.CurrentUser == null)
        {
            NavigationManager.NavigateTo("/login", true);
            return;
        }

        _onlyCurrentZorgen = true;
        await LoadData();
    }

    private async Task LoadData()
    {
        try
        {
            IsBusy = true;
            var onlyCurrent = _onlyCurrentZorgen;
            var careResult = await ZorgService.FetchZorgen(AppState.CurrentPatient.Insz, onlyCurrent);
            // The first page is copied into the cache for the tab it was fetched for. Zorgen gets
            // its own separate copy, so Clear and AddRange on the list being shown leave the cache
            // untouched.
            if (onlyCurrent)
                (_currentCareCache, _currentCareHasMore) = (new List<FullZorg>(careResult.Payload), careResult.HasMore);
            else
                (_historyCareCache, _historyCareHasMore) = (new List<FullZorg>(careResult.Payload), careResult.HasMore);
            // Only a tab still shown takes the page, so _hasMoreItems always refers to the tab
            // that is currently active.
            if (onlyCurrent != _onlyCurrentZorgen)
                return;
            _hasMoreItems = careResult.HasMore;
            Zorgen = new List<FullZorg>(careResult.Payload);
        }
        catch (ServiceException)
        {
            // When a load fails, the toast is shown and whatever list was there before stays. A
            // list that was cleared by a tab switch stays empty.
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            // The loading indicator is cleared whether the fetch succeeds or fails.
            IsBusy = false;
        }
    }

    private async Task LoadMoreItems()
    {
        // The scroll observer fires every time the target becomes visible, so this stops any
        // further requests once the service reports that no more items exist.
        if (!_hasMoreItems)
            return;
        try
        {
            // Sends the ids already shown, each followed by ";". For example, ids 4 and 9 become
            // "4;9;". Together with the current count, this lets the service skip items that are
            // already listed.
            var ids = Zorgen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + id + ";");
            var (onlyCurrent, count) = (_onlyCurrentZorgen, Zorgen.Count);
            var careResult = await ZorgService.LoadMore(AppState.CurrentPatient.Insz, count, ids, onlyCurrent);
            // A page for a list that changed meanwhile (another tab, or a page that an earlier
            // call already added) is dropped.
            if (onlyCurrent != _onlyCurrentZorgen || count != Zorgen.Count)
                return;
            _hasMoreItems = careResult.HasMore;
            Zorgen.AddRange(careResult.Payload);
        }
        catch (ServiceException)
        {
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
    }

    private Task SwitchToCurrentCare()
    {
        GeenPeriodeZorgenLabel = "GeenHuidigeZorgenLabel";
        AppState.SetPageTitle(translator["HuidigeZorgenLabel"]);
        _onlyCurrentZorgen = true;
        Zorgen?.Clear();
        // An empty cache counts as never loaded, so a tab that had no care is fetched again every
        // time it is selected.
        if(_currentCareCache == null || !_currentCareCache.Any())
            return LoadData();
        // Reached only when the cache has items. The cache is filled only after Zorgen is
        // assigned, so Zorgen is not null at this point.
        Zorgen.AddRange(_currentCareCache);
        _hasMoreItems = _currentCareHasMore;

        return Task.CompletedTask;
    }

    private Task SwitchToHistoricCare()
    {
        GeenPeriodeZorgenLabel = "GeenHistorischeZorgenLabel";
        AppState.SetPageTitle(translator["HistorischeZorgenLabel"]);
        _onlyCurrentZorgen = false;
        Zorgen?.Clear();
        if(_historyCareCache == null || !_historyCareCache.Any())
            return LoadData();
        Zorgen.AddRange(_historyCareCache);
        _hasMoreItems = _historyCareHasMore;

        return Task.CompletedTask;
    }
}
