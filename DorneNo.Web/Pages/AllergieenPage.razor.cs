/*
 * A Blazor page that shows the current patient's allergies and transmittable diseases in two
 * panels, each list loaded through its own service and filtered to current or historic records by
 * a pair of radio buttons. On initialisation it sends users who are not logged in to the login
 * page; otherwise it loads the first page of both lists at the same time. Each first page is also
 * copied into a cache for its filter, together with its has-more flag, so switching back to a
 * filter reuses that page instead of fetching it again. Reaching a marker paragraph under a list
 * triggers a load-more call that sends the count and ids already shown. Results that arrive after
 * the filter or the list has changed are dropped.
 */
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using DorneNo.Model.Common;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DorneNo.Web.Pages
{
    [Route("/ALLERGIEEN")]
    public class AllergieenPage : ComponentBase
    {
        /// <summary>
        /// Added as an attribute without a value to every element, including the raw marker
        /// paragraphs, so that scoped CSS selectors keyed on it match.
        /// </summary>
        private const string CssScope = "b-5uo04e2ws9";

        [Inject] private IToastService toastService { get; set; }
        [Inject] private IStringLocalizer<AppResources> translator { get; set; }
        [Inject] private AppState AppState { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IOverdraagbareAandoeningenService OverdraagbareAandoeningenService { get; set; }
        [Inject] private IAllergieenService AllergieenService { get; set; }
        /// <summary>
        /// True means the current filter. The loaders read it before their await and compare it
        /// again afterwards to detect a filter switch made during the call.
        /// </summary>
        private bool OnlyCurrentData = true;

        /// <summary>
        /// Both flags start true, so the panels pass IsLoading true to the loading component before
        /// the first load has finished.
        /// </summary>
        public bool IsBusyAllergieen { get; set; } = true;
        public bool IsBusyAandoeningen { get; set; } = true;

        protected override async Task OnInitializedAsync()
        {
            AppState.SetPageTitle(translator["AllergieenLabel"]);

            if (AppState.CurrentUser == null)
            {
                // Passing true forces a full page load instead of client-side navigation. The
                // return skips loading data, which would read AppState.CurrentPatient.
                NavigationManager.NavigateTo("/login", true);
                return;
            }

            // The two loaders run concurrently and each writes only its own fields, so they do not
            // interfere with each other.
            await Task.WhenAll(LoadDataAllergieen(), LoadDataAandoeningen());
        }

        /// <summary>
        /// Fetches the first page for the filter in force when called and files it in that filter's
        /// cache. It replaces Allergieen only if the filter has not changed since. On a
        /// ServiceException it shows a toast and leaves the list as it was.
        /// </summary>
        private async Task LoadDataAllergieen()
        {
            try
            {
                IsBusyAllergieen = true;
                // Captured before the await, so the result is filed under the filter it was
                // requested for, even if the user switches filters meanwhile.
                var onlyCurrent = OnlyCurrentData;
                var ret = await AllergieenService.FetchAllergieen(AppState.CurrentPatient.Insz, onlyCurrent);

                // The cache and the displayed list each get their own copy, so pages appended by
                // LoadMoreAllergies go only into the displayed list and the cache keeps just the
                // first page.
                if(onlyCurrent)
                {
                    (_currentAllergieCache, _currentAllergieHasMore) = (new List<Model.Allergie>(ret.Payload), ret.HasMore);
                }
                else
                {
                    (_historyAllergieCache, _historyAllergieHasMore) = (new List<Model.Allergie>(ret.Payload), ret.HasMore);
                }

                // A filter switched away from meanwhile keeps the page in its cache only.
                if (onlyCurrent != OnlyCurrentData)
                {
                    return;
                }
                // A first page always replaces the displayed list rather than appending to it, and
                // the has-more flag is taken from the same response.
                _hasMoreItemsAllergieen = ret.HasMore;
                Allergieen = new List<Model.Allergie>(ret.Payload);
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                // This also runs on the early return for a stale filter, so the loading indicator
                // is always cleared.
                IsBusyAllergieen = false;
            }
        }

        /// <summary>
        /// Works the same way as LoadDataAllergieen, but for transmittable diseases and their own
        /// cache, flags and busy indicator.
        /// </summary>
        private async Task LoadDataAandoeningen()
        {
            try
            {
                IsBusyAandoeningen = true;
                var onlyCurrent = OnlyCurrentData;
                var ret = await OverdraagbareAandoeningenService.FetchTransmittableDiseases(AppState.CurrentPatient.Insz, onlyCurrent);

                if (onlyCurrent)
                {
                    (_currentAandoeningCache, _currentAandoeningHasMore) = (new List<Model.Aandoening>(ret.Payload), ret.HasMore);
                }
                else
                {
                    (_historyAandoeningCache, _historyAandoeningHasMore) = (new List<Model.Aandoening>(ret.Payload), ret.HasMore);
                }

                // If the filter changed during the await, the page stays cached for the filter it
                // was requested for but is not shown.
                if (onlyCurrent != OnlyCurrentData)
                {
                    return;
                }
                _hasMoreItemsAandoeningen = ret.HasMore;
                Aandoeningen = new List<Model.Aandoening>(ret.Payload);

            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
            finally
            {
                IsBusyAandoeningen = false;
            }
        }

        /// <summary>
        /// The lists that are rendered. A first-page load replaces them, a filter switch clears
        /// them, and load-more appends to them.
        /// </summary>
        private List<Model.Allergie> Allergieen = new List<Model.Allergie>();
        private List<Model.Aandoening> Aandoeningen = new List<Model.Aandoening>();

        //Chache gebruiken voor de vorige opgehaalde data, om reload te verkomen bij telkens de radiocheck te switchen
        List<Model.Allergie> _currentAllergieCache = new();
        /// <summary>
        /// An empty cache counts as not yet loaded: the switch methods fetch again when a cache has
        /// no items, so a filter with no records is fetched again on every switch.
        /// </summary>
        List<Model.Allergie> _historyAllergieCache = new();

        List<Model.Aandoening> _currentAandoeningCache = new();
        List<Model.Aandoening> _historyAandoeningCache = new();

        // Bool to track if there are more items to load
        bool _hasMoreItemsAllergieen;
        /// <summary>
        /// Set only from a service response or restored from a cached flag. While it is false, the
        /// matching load-more method returns without calling the service.
        /// </summary>
        bool _hasMoreItemsAandoeningen;

        // The flags that came with the cached first pages, restored with them
        bool _currentAllergieHasMore, _historyAllergieHasMore;
        bool _currentAandoeningHasMore, _historyAandoeningHasMore;

        /// <summary>
        /// Asks the service for the next page, sending the current count and the ids already shown.
        /// It appends the result only if neither the filter nor the list changed during the call.
        /// No busy flag is set here.
        /// </summary>
        async Task LoadMoreAllergies()
        {
            if (!_hasMoreItemsAllergieen)
            {
                // No more items to load
                return;
            }

            try
            {
                // For ids 3 and 7 the string is "3;7;": each id is followed by a semicolon,
                // including the last one.
                string ids = Allergieen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + id + ";");

                var (onlyCurrent, count) = (OnlyCurrentData, Allergieen.Count);
                var ret = await AllergieenService.LoadMore(AppState.CurrentPatient.Insz, count, ids, onlyCurrent);
                // A page for a list that changed meanwhile (another filter, or a page that an
                // earlier call already added) is dropped.
                if (onlyCurrent != OnlyCurrentData || count != Allergieen.Count)
                {
                    // Example: with 20 items shown, two triggers both send count 20. The first
                    // reply appends 10 items, making 30. The second then sees 30 ≠ 20 and is
                    // discarded, so the same page is never added twice.
                    return;
                }
                _hasMoreItemsAllergieen = ret.HasMore;
                // Only the displayed list grows. The cache keeps the first page, so switching
                // filters and back shows just that page again, with its cached has-more flag.
                Allergieen.AddRange(ret.Payload);
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
        }

        /// <summary>
        /// Uses the same scheme as LoadMoreAllergies, for the diseases list and its own flag.
        /// </summary>
        async Task LoadMoreAandoeningen()
        {

            if (!_hasMoreItemsAandoeningen)
            {
                // No more items to load
                return;
            }

            try
            {
                string ids = Aandoeningen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + id + ";");

                var (onlyCurrent, count) = (OnlyCurrentData, Aandoeningen.Count);
                var ret = await OverdraagbareAandoeningenService.LoadMore(AppState.CurrentPatient.Insz, count, ids, onlyCurrent);
                if (onlyCurrent != OnlyCurrentData || count != Aandoeningen.Count)
                {
                    return;
                }
                _hasMoreItemsAandoeningen = ret.HasMore;
                Aandoeningen.AddRange(ret.Payload);
            }
            catch (ServiceException)
            {
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
        }

        /// <summary>
        /// Clears both lists, switches the filter, then for each list either fetches the historic
        /// first page or restores it from the cache. The allergies step is awaited before the
        /// diseases step starts.
        /// </summary>
        async Task SwitchToHistoricData()
        {
            Allergieen.Clear();
            Aandoeningen.Clear();

            // Must be set before the loaders run, since they read it to choose which set to
            // fetch and which cache to fill.
            OnlyCurrentData = false;
            if (_historyAllergieCache == null || !_historyAllergieCache.Any())
            {
                // The loader reads the new filter value, so it fetches historic data and fills the
                // history cache.
                await LoadDataAllergieen();
            }
            else
            {
                // Copies the cached items into the displayed list. The cache itself is a separate
                // list, so later appends do not reach it.
                Allergieen.AddRange(_historyAllergieCache);
                _hasMoreItemsAllergieen = _historyAllergieHasMore;
            }

            if (_historyAandoeningCache == null || !_historyAandoeningCache.Any())
            {
                // This branch needs no guard, because the loader itself skips updating the display
                // when the filter changed during its call.
                await LoadDataAandoeningen();
            }
            // Unless the user switched back while the allergies were loading.
            else if (!OnlyCurrentData)
            {
                Aandoeningen.AddRange(_historyAandoeningCache);
                _hasMoreItemsAandoeningen = _historyAandoeningHasMore;
            }
        }

        /// <summary>
        /// Mirrors SwitchToHistoricData for the current filter. The current caches are normally
        /// filled by the initial load, so the first switch back reuses them.
        /// </summary>
        async Task SwitchToCurrentData()
        {
            Allergieen.Clear();
            Aandoeningen.Clear();

            OnlyCurrentData = true;

            if (_currentAllergieCache == null || !_currentAllergieCache.Any())
            {
                await LoadDataAllergieen();
            }
            else
            {
                Allergieen.AddRange(_currentAllergieCache);
                _hasMoreItemsAllergieen = _currentAllergieHasMore;
            }

            if (_currentAandoeningCache == null || !_currentAandoeningCache.Any())
            {
                await LoadDataAandoeningen();
            }
            else if (OnlyCurrentData)
            {
                Aandoeningen.AddRange(_currentAandoeningCache);
                _hasMoreItemsAandoeningen = _currentAandoeningHasMore;
            }
        }

        /// <summary>
        /// Builds the markup by hand: a filter section with two radio options, a content section
        /// with one collapsible panel per list, and a floating action button. Each helper opens a
        /// region, so the sequence numbers inside it start again from zero without clashing with
        /// the ones here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "tabpanel");
            builder.AddAttribute(2, CssScope);
            // Only the current-data option carries checked, matching the initial true of
            // OnlyCurrentData. Both inputs share the name filter, so selecting one deselects the
            // other.
            AddFilterOption(builder, 3, "filter-actueel", "ActueelLabel", true, SwitchToCurrentData);
            builder.AddMarkupContent(4, "\n    ");
            AddFilterOption(builder, 5, "filter-historiek", "HistoriekLabel", false, SwitchToHistoricData);
            builder.CloseElement();

            builder.AddMarkupContent(6, "\n\n");
            builder.OpenElement(7, "section");
            builder.AddAttribute(8, "class", "content");
            builder.AddAttribute(9, CssScope);
            // The busy flags are read on each render, so a loader setting them to true or false is
            // reflected the next time the page renders.
            AddDetails(builder, 10, "AllergieenLabel", IsBusyAllergieen, BuildAllergieen);
            builder.AddMarkupContent(11, "\n    ");
            AddDetails(builder, 12, "OverdraagbareAandoeningenLabel", IsBusyAandoeningen, BuildAandoeningen);
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n\n");
            builder.OpenComponent<Shared.FloatingActionButton>(14);
            builder.AddAttribute(15, "CurrentPageTitle", translator["AllergieenLabel"].Value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one radio input and its label. The change handler is wrapped in an EventCallback
        /// bound to this component, so the page re-renders when the switch method runs.
        /// </summary>
        private void AddFilterOption(RenderTreeBuilder builder, int sequence, string id, string labelKey, bool isChecked, Func<Task> onChange)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            if (isChecked)
            {
                // This overload adds a boolean attribute with the value true.
                builder.AddAttribute(1, "checked");
            }
            builder.AddAttribute(2, "id", id);
            builder.AddAttribute(3, "type", "radio");
            builder.AddAttribute(4, "name", "filter");
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, onChange));
            builder.AddAttribute(6, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n    ");
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "for", id);
            builder.AddAttribute(10, CssScope);
            builder.AddContent(11, translator[labelKey].Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders an open details element whose summary holds the translated title. The list
        /// fragment is passed as ChildContent to the Loading component, together with the busy
        /// flag.
        /// </summary>
        private void AddDetails(RenderTreeBuilder builder, int sequence, string titleKey, bool isLoading, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "details");
            builder.AddAttribute(1, "open");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "summary");
            builder.AddAttribute(4, CssScope);
            builder.OpenElement(5, "h3");
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, translator[titleKey].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n        ");
            builder.OpenComponent<Shared.LoadingIndicator.Loading>(9);
            builder.AddAttribute(10, "IsLoading", isLoading);
            builder.AddAttribute(11, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddEmptyMessage(RenderTreeBuilder builder, int sequence, string messageKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "class", "wgkcard");
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, translator[messageKey].Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The heading id onderwerplabel is the one that AddCardField puts first in each value's
        /// aria-labelledby.
        /// </summary>
        private void AddCardTitle(RenderTreeBuilder builder, int sequence, object title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, CssScope);
            builder.OpenElement(2, "h4");
            builder.AddAttribute(3, "id", "onderwerplabel");
            builder.AddAttribute(4, "class", "text-info font-weight-bold m-0");
            builder.AddAttribute(5, CssScope);
            builder.AddContent(6, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a bold translated label followed by the value inside an element named by
        /// valueElement, such as time or span. A class is added only when cssClass is given.
        /// </summary>
        private void AddCardField(RenderTreeBuilder builder, int sequence, string labelId, string labelKey, string valueElement, object value, string cssClass = null)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, "\n    ");
            builder.OpenElement(1, "div");
            if (cssClass != null)
            {
                builder.AddAttribute(2, "class", cssClass);
            }
            builder.AddAttribute(3, CssScope);
            builder.OpenElement(4, "strong");
            builder.AddAttribute(5, "id", labelId);
            builder.AddAttribute(6, CssScope);
            builder.AddContent(7, translator[labelKey].Value);
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n    ");
            builder.OpenElement(9, valueElement);
            // For the source field this gives "onderwerplabel bronlabel": the card title followed
            // by the field label.
            builder.AddAttribute(10, "aria-labelledby", "onderwerplabel " + labelId);
            builder.AddAttribute(11, CssScope);
            builder.AddContent(12, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders nothing when the list is null and an empty message when it has no items.
        /// Otherwise it wraps the cards in InfiniteScroll, which calls LoadMoreAllergies when the
        /// marker paragraph is reached; the bool it passes is ignored.
        /// </summary>
        private void BuildAllergieen(RenderTreeBuilder builder)
        {
            if (Allergieen == null)
            {
                return;
            }

            if (Allergieen.Count == 0)
            {
                AddEmptyMessage(builder, 0, "GeenAllergieIntolerantieLabel");
                return;
            }

            builder.OpenComponent<Sve.Blazor.InfiniteScroll.Components.InfiniteScroll>(1);
            builder.AddAttribute(2, "ObserverTargetId", "observerTargetAllergies");
            builder.AddAttribute(3, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, (bool reached) => LoadMoreAllergies()));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenElement(0, "ul");
                list.AddAttribute(1, "class", "p-0 wgkcard-grid");
                list.AddAttribute(2, CssScope);
                // Every item reuses sequence numbers 3 to 10 and no key is set, so items are
                // matched by their position when the list is diffed.
                foreach (var allergie in Allergieen)
                {
                    list.OpenElement(3, "li");
                    list.AddAttribute(4, "class", "allergie-card wgkcard");
                    list.AddAttribute(5, CssScope);
                    // A null item still produces a card, with the null-conditional reads giving
                    // null content.
                    AddCardTitle(list, 6, allergie?.Titel);
                    AddCardField(list, 7, "diagnosedatumLabel", "DiagnosedatumLabel", "time", allergie?.DatumDiagnose);
                    AddCardField(list, 8, "einddatumlabel", "EinddatumLabel", "time", allergie?.DatumEinde);
                    AddCardField(list, 9, "bronlabel", "BronLabel", "span", allergie?.Bron);
                    AddCardField(list, 10, "infolabel", "InfoLabel", "span", allergie?.Info, "info");
                    list.CloseElement();
                }
                list.CloseElement();
                // This id must equal ObserverTargetId above, or reaching the end of the list never
                // triggers loading more items.
                list.AddMarkupContent(11, "\n<p id=\"observerTargetAllergies\" " + CssScope + "></p>");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Follows BuildAllergieen, with an extra protective-measures field, its own empty message
        /// and its own marker id, and it calls LoadMoreAandoeningen.
        /// </summary>
        private void BuildAandoeningen(RenderTreeBuilder builder)
        {
            if (Aandoeningen == null)
            {
                return;
            }

            if (Aandoeningen.Count == 0)
            {
                AddEmptyMessage(builder, 0, "GeenInfectiesAandoeningenLabel");
                return;
            }

            builder.OpenComponent<Sve.Blazor.InfiniteScroll.Components.InfiniteScroll>(1);
            builder.AddAttribute(2, "ObserverTargetId", "observerTargetAandoeningen");
            builder.AddAttribute(3, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, (bool reached) => LoadMoreAandoeningen()));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(list =>
            {
                list.OpenElement(0, "ul");
                list.AddAttribute(1, "class", "p-0 wgkcard-grid");
                list.AddAttribute(2, CssScope);
                foreach (var aandoening in Aandoeningen)
                {
                    list.OpenElement(3, "li");
                    list.AddAttribute(4, "class", "aandoening-card wgkcard");
                    list.AddAttribute(5, CssScope);
                    AddCardTitle(list, 6, aandoening?.Titel);
                    AddCardField(list, 7, "diagnosedatumLabel", "DiagnosedatumLabel", "time", aandoening?.DatumDiagnose);
                    AddCardField(list, 8, "einddatumlabel", "EinddatumLabel", "time", aandoening?.DatumEinde);
                    AddCardField(list, 9, "bronlabel", "BronLabel", "span", aandoening?.Bron);
                    AddCardField(list, 10, "beschermingsmaatregelenlabel", "BeschermingsmaatregelenLabel", "span", aandoening?.Beschermingsmaatregelen);
                    AddCardField(list, 11, "infolabel", "InfoLabel", "span", aandoening?.Info, "info");
                    list.CloseElement();
                }
                list.CloseElement();
                list.AddMarkupContent(12, "\n<p id=\"observerTargetAandoeningen\" " + CssScope + "></p>");
            }));
            builder.CloseComponent();
        }

    }
}
