/*
 * Shows a patient's parameter measurements as graph-or-table components, narrowed by a period and
 * by Bronnen and Hoedanigheden held in one shared Filter. On initialization, a visitor without a
 * current user is sent to login. Otherwise LoadData turns the filter into query strings, fetches
 * from the parameter service, seeds the Bronnen choices once, takes the whitelist that enables
 * adding, and lets PlotCharts append one model per parameter type. A filter change or an added
 * parameter clears the models and reloads, and a counter lets only the newest load draw. Printing
 * sends the same filter strings to the service and downloads the returned PDF.
 */
using BlazorDownloadFile;

using Blazored.Toast.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;

using DorneNo.Model;
using DorneNo.Repositories;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.GraphAndTableComponent;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages.ParameterPage
{
    [Route("/PARAMETERS")]
    public class ParameterPage : ComponentBase
    {
        /// <summary>
        /// Raw SVG markup inserted unescaped through AddMarkupContent, so it must stay well-formed;
        /// it is also reused inside the print link.
        /// </summary>
        private const string PlusIconMarkup = "<span class=\"btn\"><svg width=\"2rem\" aria-hidden=\"true\" focusable=\"false\" data-prefix=\"fas\" data-icon=\"plus\" class=\"svg-inline--fa fa-plus fa-w-14\" role=\"img\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 448 512\"><path fill=\"currentColor\" d=\"M416 208H272V64c0-17.67-14.33-32-32-32h-32c-17.67 0-32 14.33-32 32v144H32c-17.67 0-32 14.33-32 32v32c0 17.67 14.33 32 32 32h144v144c0 17.67 14.33 32 32 32h32c17.67 0 32-14.33 32-32V304h144c17.67 0 32-14.33 32-32v-32c0-17.67-14.33-32-32-32z\"></path></svg></span>";

        private const string PrintIconMarkup = "<span class=\"btn\"><svg width=\"2rem\" aria-hidden=\"true\" focusable=\"false\" data-prefix=\"fas\" data-icon=\"plus\" class=\"svg-inline--fa fa-plus fa-w-14\" role=\"img\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 448 512\"><path fill=\"currentColor\" d=\"M448 192H64C28.65 192 0 220.7 0 256v96c0 17.67 14.33 32 32 32h32v96c0 17.67 14.33 32 32 32h320c17.67 0 32-14.33 32-32v-96h32c17.67 0 32-14.33 32-32V256C512 220.7 483.3 192 448 192zM384 448H128v-96h256V448zM432 296c-13.25 0-24-10.75-24-24c0-13.27 10.75-24 24-24s24 10.73 24 24C456 285.3 445.3 296 432 296zM128 64h229.5L384 90.51V160h64V77.25c0-8.484-3.375-16.62-9.375-22.62l-45.25-45.25C387.4 3.375 379.2 0 370.8 0H96C78.34 0 64 14.33 64 32v128h64V64z\"></path></svg></span>";

        [Inject] private IBlazorDownloadFileService BlazorDownloadFileService { get; set; } = null!;

        /// <summary>
        /// This one instance is handed to ParameterFilterComponent and read by the Calculate
        /// methods, so any change to its fields is seen by the next load or print; Bronnen stays
        /// null until the first load seeds it.
        /// </summary>
        private ParameterFilter Filter { get; set; } = new()
        {
            Period = PeriodFilter.LastMonth,
        };
        [Inject] private IToastService toastService { get; set; } = null!;
        [Inject] private IStringLocalizer<AppResources> translator { get; set; } = null!;
        [Inject] private AppState AppState { get; set; } = null!;
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IParameterService ParameterService { get; set; } = null!;
        [Inject] private IJSRuntime JS { get; set; } = null!;

        /// <summary>
        /// Holds one model per parameter type id; PlotCharts only appends to it, and only
        /// FilterChangedReload empties it.
        /// </summary>
        private List<ParameterGraphModel> Parameters { get; set; } = new();
        /// <summary>
        /// Stays null until a result carries a whitelist, which is why BuildRenderTree checks for
        /// null before counting.
        /// </summary>
        private List<ParameterWhitelist> Whitelist { get; set; } = null!;

        /// <summary>
        /// Becomes true only when a non-empty whitelist arrives, and it gates the add slide-in.
        /// </summary>
        private bool CanAddParameters { get; set; }

        /// <summary>
        /// Starts true so the first render shows the Loading component while the initial fetch is
        /// still running.
        /// </summary>
        public bool IsBusy { get; set; } = true;

        /// <summary>
        /// Counts the loads started, so that only the latest one, for the latest filter, draws.
        /// </summary>
        private int _loads;

        /// <summary>
        /// Hand-built render tree: the filter, a Loading wrapper around the charts or a no-data
        /// label, one of three floating action button variants, and an optional add slide-in. Each
        /// sequence number is tied to its position so the diff can match frames; keep them constant
        /// when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ParameterFilterComponent>(0);
            builder.AddAttribute(1, "Filter", Filter);
            // Passed as a plain Action, so a filter change runs FilterChangedReload directly
            // rather than through an EventCallback render cycle.
            builder.AddAttribute(2, "FilterChangedEvent", (Action)FilterChangedReload);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenComponent<Loading>(4);
            builder.AddAttribute(5, "IsLoading", IsBusy);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                // With no models, for example before the first load finishes or when the period
                // has no data, the localized no-parameters label is shown instead.
                if (Parameters.Any())
                {
                    content.OpenElement(7, "div");
                    foreach (ParameterGraphModel parameter in Parameters)
                    {
                        // The same sequence number is used for every loop iteration, which is how
                        // the render tree diff expects repeated content to be numbered.
                        content.OpenComponent<SwitchGraphTable>(9);
                        content.AddAttribute(10, "ParameterValue", parameter);
                        content.AddAttribute(11, "PeriodFilter", Filter.Period);
                        content.CloseComponent();
                    }
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(12, "p");
                    content.AddAttribute(13, "class", "wgkcard");
                    content.AddContent(15, translator["GeenParametersLabel"].Value);
                    content.CloseElement();
                }
            }));
            builder.CloseComponent();

            // A non-empty whitelist gives add and print actions. Otherwise, a patient with
            // feedback enabled gets a labelled print action. In any other case, an always-visible
            // button shows only the print icon, without default options.
            if (Whitelist != null && Whitelist.Count > 0)
            {
                builder.OpenComponent<FloatingActionButton>(16);
                builder.AddAttribute(17, "IsSingleAction", false);
                builder.AddAttribute(18, "CurrentPageTitle", translator["ParametersMenu"].Value);
                builder.AddAttribute(19, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenElement(20, "span");
                    // AddParameter only calls the closeFAB script; the href #add matches the
                    // Slidein's TargetedLink value add further down.
                    actions.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddParameter));
                    actions.OpenComponent<AnchorLink>(23);
                    actions.AddAttribute(24, "href", "#add");
                    actions.AddAttribute(25, "ChildContent", (RenderFragment)(link =>
                    {
                        link.AddMarkupContent(26, PlusIconMarkup + " ");
                        link.AddContent(27, translator["ParameterToevoegenLabel"].Value);
                    }));
                    actions.CloseComponent();
                    actions.CloseElement();
                    actions.AddMarkupContent(28, "\r\n        ");
                    actions.OpenElement(29, "span");
                    actions.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintParameters));
                    actions.OpenComponent<AnchorLink>(32);
                    actions.AddAttribute(33, "href", "#print");
                    actions.AddAttribute(34, "ChildContent", (RenderFragment)(link =>
                    {
                        link.AddMarkupContent(35, PrintIconMarkup + " ");
                        link.AddContent(36, translator["ParameterPrintLabel"].Value);
                    }));
                    actions.CloseComponent();
                    actions.CloseElement();
                }));
                builder.CloseComponent();
            }
            else if (AppState.CurrentPatient.FeedbackEnabled)
            {
                builder.OpenComponent<FloatingActionButton>(37);
                builder.AddAttribute(38, "IsSingleAction", false);
                builder.AddAttribute(39, "CurrentPageTitle", translator["ParametersMenu"].Value);
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenElement(41, "span");
                    actions.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintParameters));
                    actions.OpenComponent<AnchorLink>(44);
                    actions.AddAttribute(45, "href", "#print");
                    actions.AddAttribute(46, "ChildContent", (RenderFragment)(link =>
                    {
                        link.AddMarkupContent(47, PrintIconMarkup + " ");
                        link.AddContent(48, translator["ParameterPrintLabel"].Value);
                    }));
                    actions.CloseComponent();
                    actions.CloseElement();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<FloatingActionButton>(49);
                builder.AddAttribute(50, "AlwaysVisible", true);
                builder.AddAttribute(51, "IncludeDefaultOptions", false);
                builder.AddAttribute(52, "CurrentPageTitle", translator["ParametersMenu"].Value);
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(actions =>
                {
                    actions.OpenElement(54, "span");
                    actions.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintParameters));
                    actions.OpenComponent<AnchorLink>(57);
                    actions.AddAttribute(58, "href", "#print");
                    actions.AddAttribute(59, "ChildContent", (RenderFragment)(link =>
                    {
                        // This variant renders the icon alone, without the translated label.
                        link.AddMarkupContent(60, PrintIconMarkup);
                    }));
                    actions.CloseComponent();
                    actions.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Rendered only after a non-empty whitelist arrived, and ParameterAdded reuses
            // FilterChangedReload so a newly added value appears after a fresh load.
            if (CanAddParameters)
            {
                builder.OpenComponent<Slidein>(61);
                builder.AddAttribute(62, "HeaderTitle", translator["AddParameterTitleLabel"].Value);
                builder.AddAttribute(63, "TargetedLink", "add");
                builder.AddAttribute(64, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<AddParameterComponent>(65);
                    content.AddAttribute(66, "Whitelist", Whitelist);
                    content.AddAttribute(67, "ParameterAdded", EventCallback.Factory.Create(this, FilterChangedReload));
                    content.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // The title is set before the login check, so it is applied even when the visitor is
            // redirected.
            AppState.SetPageTitle(translator["ParametersMenu"]);
            if (AppState.CurrentUser == null)
            {
                // forceLoad true makes the browser do a full page load of /login; the return skips
                // LoadData, which would otherwise read a missing patient.
                NavigationManager.NavigateTo("/login", true);
                return;
            }
            await LoadData();
        }

        /// <summary>
        /// Every completed render clears IsBusy without starting another render, so the Loading
        /// component only sees the cleared flag on the following render.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            IsBusy = false;
        }

        /// <summary>
        /// Can run several times at once, because each filter change starts it without awaiting.
        /// Only the call whose number still equals _loads after the fetch touches Filter, Whitelist
        /// and Parameters.
        /// </summary>
        public async Task LoadData()
        {
            try
            {
                IsBusy = true;
                // The counter is taken before the await, so a call started while this one waits
                // raises _loads and makes this call return early.
                var load = ++_loads;
                string? fromDate = CalculateFromDate();
                string? bronnen = CalculateBronnen();
                string? hoedanigheden = CalculateHoedanigheden();
                ParametersResult parameters = await ParameterService.FetchParameter(AppState.CurrentPatient.Insz, bronnen, hoedanigheden, fromDate);
                // A load overtaken by a later filter change leaves the charts to that later load.
                if (load != _loads)
                {
                    return;
                }
                // Seeds the Bronnen choices only once, from the first result that has them, with
                // all of them selected. Later loads leave the user's selection alone. The list is
                // copied, but the Bron objects are the same ones held in the result.
                if (parameters.Bronnen != null && Filter.Bronnen == null)
                {
                    Filter.Bronnen = new List<Bron>(parameters.Bronnen);
                    foreach (Bron bron in Filter.Bronnen)
                    {
                        bron.IsSelected = true;
                    }
                }
                // A result without a whitelist keeps the previous one and its add actions.
                if (parameters.ParameterWhitelist != null)
                {
                    SetKarakteristieken(parameters.ParameterWhitelist);
                }
                // Appends to Parameters: on the first load the list is still empty, and on reloads
                // FilterChangedReload has cleared it beforehand.
                PlotCharts(parameters);
                StateHasChanged();
            }
            catch (ServiceException)
            {
                // Only ServiceException becomes a toast; any other exception leaves LoadData to
                // its caller.
                toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
            }
        }

        /// <summary>
        /// Returns an empty string, meaning no narrowing, when Bronnen are not loaded yet, when the
        /// list is empty, when all are selected, and also when none is selected. A partial
        /// selection of ids 3 and 7 gives ",3,7". It never returns null.
        /// </summary>
        private string? CalculateBronnen()
        {
            string? bronnen = string.Empty;
            if (Filter.Bronnen != null)
            {
                if (!Filter.Bronnen.All(c => c.IsSelected == true))
                {
                    // Aggregate starts from an empty seed and puts a comma before every id, so the
                    // result begins with a comma.
                    bronnen = Filter.Bronnen?.Where(c => c.IsSelected == true).Aggregate("", (current, bron) => current + "," + bron.Id) ?? string.Empty;
                }
            }

            return bronnen;
        }

        /// <summary>
        /// Works like CalculateBronnen, but joins the Omschrijving text of the selected
        /// Hoedanigheden instead of an id, for example ",A,B". It returns an empty string when the
        /// list is null, when all are selected, or when none is.
        /// </summary>
        private string? CalculateHoedanigheden()
        {
            string? hoedanigheden = string.Empty;
            if (Filter.Hoedanigheden != null)
            {
                if (!Filter.Hoedanigheden.All(c => c.IsSelected == true))
                {
                    hoedanigheden = Filter.Hoedanigheden?.Where(c => c.IsSelected == true)
                        .Aggregate("", (current, hoedanigheid) => current + "," + hoedanigheid.Omschrijving) ?? string.Empty;
                }
            }
            return hoedanigheden;
        }

        /// <summary>
        /// Start date as yyyyMMdd in local time, or null for All, e.g. LastMonth on 15 March gives
        /// the 15 February date; AddMonths clamps, so 31 March gives 28 or 29 February. A period
        /// not listed here yields an empty string, not null.
        /// </summary>
        private string? CalculateFromDate()
        {
            string? fromDate = string.Empty;
            DateTime currentDate;
            switch (Filter.Period)
            {
                case PeriodFilter.All:
                    fromDate = null;
                    break;
                case PeriodFilter.LastWeek:
                    currentDate = DateTime.Now;
                    // For example, run on 10 March this gives the date string for 3 March; the
                    // time of day is dropped by the format.
                    currentDate = currentDate.AddDays(-7);
                    fromDate = currentDate.ToString("yyyyMMdd");
                    break;
                case PeriodFilter.LastMonth:
                    currentDate = DateTime.Now;
                    currentDate = currentDate.AddMonths(-1);
                    fromDate = currentDate.ToString("yyyyMMdd");
                    break;
                case PeriodFilter.Lastsixmonth:
                    currentDate = DateTime.Now;
                    // For example, run on 15 September this gives 15 March; on 31 August it clamps
                    // to the last day of February.
                    currentDate = currentDate.AddMonths(-6);
                    fromDate = currentDate.ToString("yyyyMMdd");
                    break;
            }

            return fromDate;
        }

        private void AddParameter()
        {
            // The returned task is not awaited, so the click handler returns at once.
            JS.InvokeVoidAsync("closeFAB");
        }

        /// <summary>
        /// Builds one model per distinct type id, in the order the ids first appear. Type 2 gets no
        /// chart of its own: its values are attached to the type 1 chart as OnderdrukValues. Within
        /// each entry, values are sorted by Tijdstip, then the entries are concatenated, so values
        /// are not sorted across entries.
        /// </summary>
        private void PlotCharts(ParametersResult parameters)
        {
            foreach (string parameterTypeId in parameters.Parameters.Select(c => c.ParameterTypeId).Distinct())
            {
                ParameterGraphModel parameterGraphModel = new();

                // Type 2 values are shown only through the type 1 model built below.
                if (parameterTypeId == "2")
                {
                    continue;
                }

                if (parameterTypeId == "1")
                {
                    // Gathers every type 2 value, even when type 1 appears before type 2 in the
                    // result.
                    ParameterValue[] onderdrukValuesRaw = parameters.Parameters.Where(c => c.ParameterTypeId == "2").SelectMany(c => c.Values.OrderBy(x => x.Tijdstip)).ToArray();

                    parameterGraphModel.OnderdrukValues = onderdrukValuesRaw.Select(x =>
                        new ParameterGraphWaardes
                        {
                            Date = x.Tijdstip,
                            Bron = x.TypeBron?.Weergave,
                            Hoedanigheid = x.Gebruikersrol,
                            Value = x.Waarde.ToString(),
                            Remark = x.Opmerking
                        }).ToList();
                    // Null when there are no type 2 values; the title line below then uses only
                    // the type 1 description.
                    parameterGraphModel.Title = onderdrukValuesRaw.FirstOrDefault()?.ParameterType?.Omschrijving;
                }

                ParameterValue[] selectedValuesRaw = parameters.Parameters.Where(c => c.ParameterTypeId == parameterTypeId).SelectMany(c => c.Values.OrderBy(x => x.Tijdstip)).ToArray();
                // For type 76 the remark is the description of the scale step whose Waarde equals
                // the value, so every value needs a matching entry in ParameterSchalen, since
                // First throws when none matches.
                if (parameterTypeId == "76")
                {
                    parameterGraphModel.ParameterValues = selectedValuesRaw.Select(x =>
                        new ParameterGraphWaardes
                        {
                            Date = x.Tijdstip,
                            Bron = x.TypeBron?.Weergave,
                            Hoedanigheid = x.Gebruikersrol,
                            Value = x.Waarde.ToString(),
                            Remark = x.ParameterType.ParameterSchalen.First(p => p.Waarde == x.Waarde).Omschrijving
                        }).ToList();
                }
                else
                {
                    parameterGraphModel.ParameterValues = selectedValuesRaw.Select(x =>
                        new ParameterGraphWaardes
                        {
                            Date = x.Tijdstip,
                            Bron = x.TypeBron?.Weergave,
                            Hoedanigheid = x.Gebruikersrol,
                            Value = x.Waarde.ToString(),
                            Remark = x.Opmerking
                        }).ToList();
                }
                // A type id without values, or whose values carry no ParameterType, gets a table
                // without title or unit.
                ParameterType? type = selectedValuesRaw.FirstOrDefault()?.ParameterType;
                // With type description "A" and a title "B" taken from type 2, the result is
                // "A/B"; with no type 2 title it is just "A".
                parameterGraphModel.Title = string.IsNullOrEmpty(parameterGraphModel.Title) ? type?.Omschrijving : type?.Omschrijving + "/" + parameterGraphModel.Title;
                parameterGraphModel.Unit = type?.Eenheid;
                // No type, or a null Grafiek, gives a table without a graph.
                parameterGraphModel.HasGraph = type?.Grafiek ?? false;

                Parameters.Add(parameterGraphModel);
            }
        }

        /// <summary>
        /// Clears before reloading because PlotCharts only appends. The continuation runs outside
        /// the component's dispatcher, so the render is queued through InvokeAsync.
        /// </summary>
        private void FilterChangedReload()
        {
            Parameters.Clear();
            // LoadData is started without awaiting; the continuation runs whether the load
            // finished, returned early because it was overtaken, or failed.
            LoadData().ContinueWith(res =>
            {
                // IsBusy is cleared even when this load was overtaken, which can hide the
                // indicator while the newer load is still fetching.
                IsBusy = false;
                InvokeAsync(StateHasChanged);
                // Failures other than a ServiceException reach the framework, as on the first load.
                if (res.Exception != null)
                {
                    // The task's exception is an AggregateException, so its first inner exception
                    // is what gets passed on.
                    DispatchExceptionAsync(res.Exception.InnerException!);
                }
            });
        }

        /// <summary>
        /// Replaces any earlier whitelist with a copy of the array. An empty array hides the add
        /// slide-in and makes BuildRenderTree fall back to a print-only button.
        /// </summary>
        private void SetKarakteristieken(ParameterWhitelist[] parametersParameterWhitelist)
        {
            Whitelist = new List<ParameterWhitelist>(parametersParameterWhitelist);
            CanAddParameters = Whitelist.Any();
        }

        private async Task PrintParameters()
        {
            // The filter strings are recomputed at click time, so the PDF follows the current
            // Filter even while a reload is still running.
            Bestand bestand = await ParameterService.PrintParameters(AppState.CurrentPatient.Insz, CalculateBronnen(), CalculateHoedanigheden(), CalculateFromDate());
            // The file name comes from the service, and the content type is always
            // application/pdf.
            await BlazorDownloadFileService.DownloadFile(bestand.Filename, bestand.Data, "application/pdf");
        }
    }
}
