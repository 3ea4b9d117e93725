/*
 * Shows the current patient's care items in two radio tabs, current and historic. LoadData fetches
 * the first page for the active tab into both the shown list and a per-tab cache. The infinite
 * scroll calls LoadMoreItems whenever its observer target comes into view, and each new page is
 * appended to the shown list. Switching tabs clears the shown list, then refills it from that
 * tab's cache, or fetches again if the cache is null or empty. IsBusy feeds the Loading wrapper,
 * and the empty-list label follows the active tab.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/ZORGEN")]
public class ZorgenPage : ComponentBase
{
    [Inject] private IToastService toastService { get; set; }

    [Inject] private IStringLocalizer<AppResources> translator { get; set; }

    [Inject] private AppState AppState { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private IZorgService ZorgService { get; set; }

    /// <summary>
    /// Stays null until a first page arrives; while it is null, nothing is rendered inside the
    /// Loading component.
    /// </summary>
    private List<FullZorg> Zorgen;

    public bool IsBusy { get; set; } = true;

    /// <summary>
    /// Gates LoadMoreItems. It is taken from the last page accepted for the active tab, or from the
    /// cache on a tab switch.
    /// </summary>
    private bool _hasMoreItems;

    private bool _onlyCurrentZorgen;

    /// <summary>
    /// Holds only the first page. Pages from LoadMoreItems go into Zorgen alone, so switching back
    /// to a tab shows its first page again, together with that page's HasMore.
    /// </summary>
    private List<FullZorg> _currentCareCache;

    private List<FullZorg> _historyCareCache;

    private bool _currentCareHasMore, _historyCareHasMore;

    /// <summary>
    /// Holds a resource key, not text; it is translated each time the empty card renders.
    /// </summary>
    private string GeenPeriodeZorgenLabel = "GeenHuidigeZorgenLabel";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "tabpanel");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "name", "filter");
        builder.AddAttribute(4, "type", "radio");
        builder.AddAttribute(5, "value", "");
        builder.AddAttribute(6, "id", "filter-huidig");
        // The current tab starts checked, matching _onlyCurrentZorgen being set to true in
        // OnInitializedAsync.
        builder.AddAttribute(7, "checked");
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SwitchToCurrentCare));
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n    ");
        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "for", "filter-huidig");
        builder.AddContent(12, translator["HuidigeZorgenLabel"]);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n    ");
        builder.OpenElement(14, "input");
        builder.AddAttribute(15, "name", "filter");
        builder.AddAttribute(16, "type", "radio");
        builder.AddAttribute(17, "value", "");
        builder.AddAttribute(18, "id", "filter-historisch");
        builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SwitchToHistoricCare));
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n    ");
        builder.OpenElement(21, "label");
        builder.AddAttribute(22, "for", "filter-historisch");
        builder.AddContent(23, translator["HistorischeZorgenLabel"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n\r\n");
        builder.OpenComponent<Loading>(25);
        builder.AddAttribute(26, "IsLoading", IsBusy);
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
        {
            // A null list renders nothing, while an empty list renders the no-care card below.
            if (Zorgen != null)
            {
                if (Zorgen.Count == 0)
                {
                    content.OpenElement(28, "ul");
                    content.OpenElement(29, "li");
                    content.AddAttribute(30, "class", "zorg-card wgkcard");
                    content.OpenElement(31, "header");
                    content.OpenElement(32, "h4");
                    content.AddAttribute(33, "id", "onderwerplabel");
                    content.AddAttribute(34, "class", "text-info font-weight-bold m-0");
                    content.AddContent(35, translator["GeenZorgenLabel"]);
                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(36, "\r\n                    ");
                    content.OpenElement(37, "div");
                    content.AddAttribute(38, "class", "info");
                    content.OpenElement(39, "span");
                    content.AddAttribute(40, "aria-labelledby", "onderwerplabel infolabel");
                    // The key in use depends on the active tab, as set by the two switch methods.
                    content.AddContent(41, translator[GeenPeriodeZorgenLabel]);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenComponent<Sve.Blazor.InfiniteScroll.Components.InfiniteScroll>(42);
                    content.AddAttribute(43, "ObserverTargetId", "observerTarget");
                    // The bool argument is ignored; LoadMoreItems does its own check on
                    // _hasMoreItems.
                    content.AddAttribute(44, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => LoadMoreItems()));
                    content.AddAttribute(45, "ChildContent", (RenderFragment)(list =>
                    {
                        list.OpenElement(46, "ul");
                        list.AddAttribute(47, "class", "p-0");
                        foreach (var item in Zorgen)
                        {
                            list.OpenComponent<ZorgCard>(48);
                            list.AddAttribute(49, "zorg", item);
                            list.CloseComponent();
                        }
                        list.CloseElement();
                        // This empty paragraph is the element named by ObserverTargetId, so it
                        // sits after the last card and scrolling to it asks for more.
                        list.AddMarkupContent(50, "\r\n                <p id=\"observerTarget\"></p>");
                    }));
                    content.CloseComponent();
                }
            }
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(51, "\r\n\r\n");
        builder.OpenComponent<FloatingActionButton>(52);
        builder.AddAttribute(53, "CurrentPageTitle", translator["UitZorgMenu"].Value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The title is set before the login check, so it is set even when the user is redirected.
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
            // The tab is captured before the await so the comparison after it can tell whether the
            // user switched tabs meanwhile.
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
            // On failure the shown list and the caches keep their old contents; IsBusy is still
            // reset in the finally block.
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task LoadMoreItems()
    {
        if (!_hasMoreItems)
            return;
        try
        {
            // Joins every shown Id with a trailing semicolon, starting from an empty string: ids 4
            // and 9 give "4;9;".
            var ids = Zorgen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + id + ";");
            var (onlyCurrent, count) = (_onlyCurrentZorgen, Zorgen.Count);
            // The current count serves as the offset, and the id string lists what is already
            // shown.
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
            // _hasMoreItems is left as it was, so the next time the target is reached the same
            // page is requested again.
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
    }

    /// <summary>
    /// A cache that is empty, not only one that is null, triggers a new fetch, so a tab whose first
    /// page was empty is fetched again on every switch.
    /// </summary>
    private Task SwitchToCurrentCare()
    {
        GeenPeriodeZorgenLabel = "GeenHuidigeZorgenLabel";
        AppState.SetPageTitle(translator["HuidigeZorgenLabel"]);
        _onlyCurrentZorgen = true;
        Zorgen?.Clear();
        if(_currentCareCache == null || !_currentCareCache.Any())
            return LoadData();
        // Copies the cached items into the shown list, so later appends do not grow the cache.
        Zorgen.AddRange(_currentCareCache);
        _hasMoreItems = _currentCareHasMore;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Mirrors SwitchToCurrentCare for the historic tab, with its own label key, title, cache and
    /// HasMore flag.
    /// </summary>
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
