/*
 * Renders a patient's medication schedule page by building the render tree by hand and lets the
 * user download the schedule as a PDF. On initialization the page either sends an anonymous user
 * to the login page or fetches the current patient's medication dossier through the medication
 * service. The fetch fills two lists: medication in management, split into named groups, and
 * medication not in management. The render methods read only these fields and IsBusy, so anything
 * they show comes from the most recent LoadData call. Helper builders each open their own
 * render-tree region, so they can number their frames from zero.
 */
using System.Globalization;
using Blazored.Toast.Services;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/MEDICATIE_INFO")]
public class MedicatieSchemaPage : ComponentBase
{
    /// <summary>
    /// Scoped-CSS attribute name. It is added as a valueless attribute to every element built here,
    /// and the same name is written into the raw markup strings below, so one scoped stylesheet
    /// applies to both.
    /// </summary>
    private const string CssScope = "b-cuydiuyrmw";
    private const string DateFormat = "dd/MM/yyyy";

    /// <summary>
    /// Raw SVG download icon, inserted as markup inside the download button. It carries the scope
    /// attribute itself because AddMarkupContent adds no attributes.
    /// </summary>
    private const string DownloadIconMarkup =
        "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"32\" height=\"32\" viewBox=\"0 0 24 24\" fill=\"none\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\" class=\"feather feather-download\" b-cuydiuyrmw>" +
        "<path d=\"M21 15v4a2 2 0 0 1-2 2H5a2 2 0 0 1-2-2v-4\" fill=\"none\" b-cuydiuyrmw></path>" +
        "<polyline points=\"7 10 12 15 17 10\" b-cuydiuyrmw></polyline>" +
        "<line x1=\"12\" y1=\"15\" x2=\"12\" y2=\"3\" b-cuydiuyrmw></line></svg>";

    /// <summary>
    /// Header row for the schedule grid: an empty corner cell, nine single-letter headings and one
    /// icon cell, all as static markup.
    /// </summary>
    private const string ColumnHeadersMarkup =
        "<div class=\"right-top heading\" b-cuydiuyrmw></div>" +
        "<div class=\"grid-header-1 heading\" b-cuydiuyrmw>v</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>t</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>n</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>v</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>t</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>n</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>v</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>t</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw>n</div>" +
        "<div class=\"heading\" aria-hidden=\"true\" b-cuydiuyrmw><svg xmlns=\"http://www.w3.org/2000/svg\" class=\"header-icon\" viewBox=\"3 5 15 15\" fill=\"white\" b-cuydiuyrmw><path d=\"M8.853,6.289A6.963,6.963,0,0,1,9.4,3.579a7.607,7.607,0,1,0,9.188,9.188A7.021,7.021,0,0,1,8.853,6.289Z\" b-cuydiuyrmw></path></svg></div>";

    [Inject]
    private IBlazorDownloadFileService BlazorDownloadFileService { get; set; }
    [Inject]
    private IToastService toastService { get; set; }
    [Inject]
    private IStringLocalizer<AppResources> translator { get; set; }
    [Inject]
    private AppState AppState { get; set; }
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    [Inject]
    private IMedicatieService MedicatieService { get; set; }

    /// <summary>
    /// Starts as true, so the Loading wrapper shows its busy state from the first render until
    /// LoadData's finally block clears it.
    /// </summary>
    public bool IsBusy { get; set; } = true;
    private MedicatieOverview MedicatieOverview { get; set; }
    /// <summary>
    /// Stays null until a dossier with at least one in-management group is loaded. BuildContent
    /// treats null and empty the same way.
    /// </summary>
    private List<GroupedList<FullMedicatie>> MedicatieInBeheer { get; set; }
    private List<FullMedicatie> MedicatieNietInBeheer { get; set; }

    /// <summary>
    /// The floating action button sits outside the Loading component, so it renders even while the
    /// data is still loading.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Shared.LoadingIndicator.Loading>(0);
        builder.AddAttribute(1, "IsLoading", IsBusy);
        // The page body is handed to Loading as its child content, and the Loading component
        // decides whether to show it.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
        builder.OpenComponent<Shared.FloatingActionButton>(3);
        builder.AddAttribute(4, "CurrentPageTitle", Label("MedicatieMenu"));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        var hasInBeheer = MedicatieInBeheer != null && MedicatieInBeheer.Any();
        var hasNietInBeheer = MedicatieNietInBeheer != null && MedicatieNietInBeheer.Any();

        // When neither list has entries, including before any data arrives, only the no-medication
        // message renders and the download card is skipped.
        if (!hasInBeheer && !hasNietInBeheer)
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, Label("GeenMedicatieLabel"));
            builder.CloseElement();
            return;
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "wgkcard download-card");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "button");
        builder.AddAttribute(7, "class", "image-button flexbox-print");
        // Clicking the download card starts the same PDF download as the schedule cell buttons.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadSchemaPdf));
        builder.AddAttribute(9, CssScope);
        builder.AddMarkupContent(10, DownloadIconMarkup);
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "download-text");
        builder.AddAttribute(13, CssScope);
        builder.AddContent(14, Label("MedicatieDownloadLabel"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // In-management groups come first, each in its own section with a group title. The
        // not-in-management list follows as one untitled section.
        if (hasInBeheer)
        {
            BuildGroupingHeader(builder, 15, "MedicatieInBeheerLabel");
            foreach (var groep in MedicatieInBeheer)
            {
                // Every group reuses sequence 16. Each call opens its own region, so the diff
                // still pairs the frames inside correctly.
                BuildSchemaSection(builder, 16, groep.Name, groep, true);
            }
        }

        if (hasNietInBeheer)
        {
            BuildGroupingHeader(builder, 17, "MedicatieNietInBeheerLabel");
            BuildSchemaSection(builder, 18, null, MedicatieNietInBeheer, false);
        }
    }

    private void BuildGroupingHeader(RenderTreeBuilder builder, int sequence, string labelKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "h3");
        builder.AddAttribute(1, "class", "grouping-header");
        builder.AddAttribute(2, CssScope);
        builder.AddContent(3, Label(labelKey));
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one grid section: a header row with three icon headings plus the static column
    /// headings, then one list item per medication. The inBeheer flag controls whether the group
    /// title appears and is passed on to decide where each item's intake moment goes.
    /// </summary>
    private void BuildSchemaSection(RenderTreeBuilder builder, int sequence, string groupName, IEnumerable<FullMedicatie> medicaties, bool inBeheer)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "view-container");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "grid-container-header noborder");
        builder.AddAttribute(5, CssScope);
        if (inBeheer)
        {
            builder.OpenElement(6, "h3");
            builder.AddAttribute(7, "class", "group-header");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, groupName);
            builder.CloseElement();
        }
        // The morning alt text gets a trailing space and the other two do not, so the alt strings
        // are not uniform.
        BuildHeaderIcon(builder, 10, "grid-header-1 heading header-grid left-top", "Assets/coffee.svg", Label("OchtendLabel") + " ");
        BuildHeaderIcon(builder, 11, "heading header-grid", "Assets/sun.svg", Label("MiddagLabel"));
        BuildHeaderIcon(builder, 12, "heading header-grid", "Assets/lunch.svg", Label("AvondLabel"));
        builder.AddMarkupContent(13, ColumnHeadersMarkup);
        builder.CloseElement();

        builder.OpenElement(14, "ul");
        builder.AddAttribute(15, "class", "schema-container");
        builder.AddAttribute(16, CssScope);
        foreach (var medicatie in medicaties)
        {
            BuildMedicatieItem(builder, 17, medicatie, inBeheer);
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds a decorative header cell. It is hidden from screen readers with aria-hidden, even
    /// though the image has localized alt text.
    /// </summary>
    private void BuildHeaderIcon(RenderTreeBuilder builder, int sequence, string cssClass, string source, string altText)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "aria-hidden", "true");
        builder.AddAttribute(3, CssScope);
        builder.OpenElement(4, "img");
        builder.AddAttribute(5, "class", "header-icon");
        builder.AddAttribute(6, "src", source);
        builder.AddAttribute(7, "alt", altText);
        builder.AddAttribute(8, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Builds one medication row: name and date range, fixed schedule columns, an optional remark,
    /// then the detailed schema entries. If there are no columns and no schema entries, a
    /// no-intake-moment notice is added instead.
    /// </summary>
    private void BuildMedicatieItem(RenderTreeBuilder builder, int sequence, FullMedicatie medicatie, bool inBeheer)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "grid-container-items");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "flexbox");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "medication");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "medication-name");
        builder.AddAttribute(11, CssScope);
        // Naam is read through a null-conditional, but the lines after it dereference medicatie
        // directly, so a null entry still throws here.
        builder.AddContent(12, medicatie?.Naam);
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "medication-date");
        builder.AddAttribute(15, CssScope);
        BuildDate(builder, 16, medicatie.Van);
        builder.AddContent(17, " - ");
        BuildDate(builder, 18, medicatie.Tot);
        builder.CloseElement();
        builder.CloseElement();
        // For in-management medication the intake moment sits beside the name. For other
        // medication it is placed at the top of the schema container further down.
        if (inBeheer)
        {
            BuildInnameMoment(builder, 19, medicatie);
        }
        builder.CloseElement();

        // Each column entry becomes a cell whose CSS class is column plus Key+1, for example key 4
        // gives column5. The raw key is passed on for the screen-reader label.
        foreach (var column in medicatie.Columns)
        {
            BuildScheduleCell(builder, 20, "grid-item Xitem flex-center column" + (column.Key + 1), "item", column.Key, column.Value);
        }

        // The remark block renders only when Opmerking contains something other than whitespace.
        if (!string.IsNullOrWhiteSpace(medicatie.Opmerking))
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "item-opmerking");
            builder.AddAttribute(23, "aria-hidden", "true");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "img");
            builder.AddAttribute(26, "class", "header-icon");
            builder.AddAttribute(27, "src", "Assets/material/info.svg");
            builder.AddAttribute(28, "alt", Label("OpmerkingenLabel"));
            builder.AddAttribute(29, CssScope);
            builder.CloseElement();
            builder.OpenElement(30, "span");
            builder.AddAttribute(31, "class", "item-opmerking-text");
            builder.AddAttribute(32, CssScope);
            builder.AddContent(33, medicatie.Opmerking);
            builder.CloseElement();
            builder.CloseElement();
        }

        var hasSchema = medicatie.MedicatieSchemaDtos != null && medicatie.MedicatieSchemaDtos.Any();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "schema-grid-container");
        builder.AddAttribute(36, CssScope);
        if (!inBeheer)
        {
            BuildInnameMoment(builder, 37, medicatie);
        }
        if (hasSchema)
        {
            builder.OpenElement(38, "ul");
            builder.AddAttribute(39, "class", "medication-schema");
            builder.AddAttribute(40, CssScope);
            foreach (var schema in medicatie.MedicatieSchemaDtos)
            {
                builder.OpenElement(41, "li");
                builder.AddAttribute(42, CssScope);
                // Divider lines appear only when an item has two or more schema entries. Each
                // line's columnend class uses the same Column+1 numbering as the cells.
                if (medicatie.MedicatieSchemaDtos.Count > 1)
                {
                    builder.OpenElement(43, "hr");
                    builder.AddAttribute(44, "class", "schema-line columnend" + (schema.Column + 1));
                    builder.AddAttribute(45, CssScope);
                    builder.CloseElement();
                }
                builder.OpenElement(46, "span");
                builder.AddAttribute(47, "class", "medication-schema-item");
                builder.AddAttribute(48, CssScope);
                builder.AddContent(49, schema.Naam);
                builder.CloseElement();
                // An entry with blank free text shows its amount in a numbered grid column.
                // Otherwise it shows the free text in the unknown-moment style, and its button
                // gets no class.
                if (string.IsNullOrWhiteSpace(schema.ToedieningsmomentVrij))
                {
                    BuildScheduleCell(builder, 50, "grid-item Xitem flex-center column" + (schema.Column + 1), "item", schema.Column, schema.Aantal);
                }
                else
                {
                    BuildScheduleCell(builder, 51, "geen-gekend-moment Xitem flex-center", null, schema.Column, schema.ToedieningsmomentVrij);
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // Fallback notice for a medication with neither fixed columns nor schema entries. The text
        // is also set as the aria-label.
        if (medicatie.Columns.Count == 0 && !hasSchema)
        {
            builder.OpenElement(52, "span");
            builder.AddAttribute(53, "class", "geen-gekend-moment");
            builder.AddAttribute(54, "aria-label", Label("GeenInnameMomentLabel"));
            builder.AddAttribute(55, CssScope);
            builder.AddContent(56, Label("GeenInnameMomentLabel"));
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Formats with the invariant culture so that "/" stays a literal slash instead of the current
    /// culture's date separator: two-digit day and month and a four-digit year. The datetime
    /// attribute receives this same text.
    /// </summary>
    private void BuildDate(RenderTreeBuilder builder, int sequence, DateTime date)
    {
        var text = date.ToString(DateFormat, CultureInfo.InvariantCulture);
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "time");
        builder.AddAttribute(1, "datetime", text);
        builder.AddAttribute(2, CssScope);
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void BuildInnameMoment(RenderTreeBuilder builder, int sequence, FullMedicatie medicatie)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "medication-moment");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "timestamp");
        builder.AddAttribute(5, CssScope);
        builder.AddContent(6, medicatie?.Inname);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each schedule cell is a button that starts the PDF download. Its aria-label joins the
    /// schedule label with the spoken column name from GetScreenreaderInfo.
    /// </summary>
    private void BuildScheduleCell(RenderTreeBuilder builder, int sequence, string cellClass, string buttonClass, int column, object content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cellClass);
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "button");
        // The class attribute is left off entirely when buttonClass is null, as it is for
        // free-text schema cells.
        if (buttonClass != null)
        {
            builder.AddAttribute(4, "class", buttonClass);
        }
        builder.AddAttribute(5, "aria-label", Label("MedicatieSchemaLabel") + " " + GetScreenreaderInfo(column));
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadSchemaPdf));
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, content);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private string Label(string key) => translator[key];

    /// <summary>
    /// The title is set before the login check, so it is in place even if the redirect runs.
    /// forceLoad true makes the redirect a full page load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AppState.SetPageTitle(translator["MedicatieMenu"]);
        if (AppState.CurrentUser == null)
        {
            NavigationManager.NavigateTo("/login", true);
            return;
        }
        await LoadData();
    }

    /// <summary>
    /// A null dossier returns early. The finally block still clears IsBusy, and the page then shows
    /// the no-medication message unless earlier data remains in the fields.
    /// </summary>
    public async Task LoadData()
    {
        try
        {
            IsBusy = true;
            MedicatieOverview = await MedicatieService.FetchMedicatieDossier(AppState.CurrentPatient.Insz);
            if (MedicatieOverview == null)
            {
                return;
            }
            if (MedicatieOverview.MedicationForMainDivision.InBeheerMedicatiePerGroep != null && MedicatieOverview.MedicationForMainDivision.InBeheerMedicatiePerGroep.Any())
            {
                GroupMedicationInBeheer(MedicatieOverview.MedicationForMainDivision.InBeheerMedicatiePerGroep);
            }
            MedicatieNietInBeheer = MedicatieOverview.MedicationForMainDivision.NietInBeheerMedicatie;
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

    /// <summary>
    /// Rebuilds the grouped list from scratch on every call, so reloading replaces the groups
    /// rather than adding to them. Each group keeps its name and its medication in their original
    /// order.
    /// </summary>
    private void GroupMedicationInBeheer(List<GroepMedicatie> inBeheerMedicatiePerGroep)
    {
        MedicatieInBeheer = new List<GroupedList<FullMedicatie>>();

        foreach (var groepMedicatie in inBeheerMedicatiePerGroep)
        {
            MedicatieInBeheer.Add(new GroupedList<FullMedicatie>(groepMedicatie.Groep, groepMedicatie.Medicatie));
        }
    }

    /// <summary>
    /// Turns a schedule column number into a spoken label. Column 10 gives only the night label.
    /// Otherwise the remainder of column mod 3 picks a prefix (1 before, 2 during, 0 after), and
    /// (column-1)/3 picks the part of the day. For example, 5 gives 5%3=2, so during, and 4/3=1, so
    /// afternoon. Column 11 gives 11%3=2 and 10/3=3, and 3 matches no part of the day, so only the
    /// prefix remains.
    /// </summary>
    public string GetScreenreaderInfo(int columnNumber)
    {
        if (columnNumber == 10)
        {
            return $"{translator["NachtLabel"]}";
        }

        var info = "";
        switch (columnNumber % 3)
        {
            case 0:
                info += translator["NaLabel"];
                break;
            case 1:
                info += translator["VoorLabel"];
                break;
            case 2:
                info += translator["TijdensLabel"];
                break;
        }
        switch ((columnNumber - 1) / 3)
        {
            case 0:
                info += " " + translator["OchtendLabel"];
                break;
            case 1:
                info += " " + translator["MiddagLabel"];
                break;
            case 2:
                info += " " + translator["AvondLabel"];
                break;
        }
        return info;
    }

    /// <summary>
    /// Downloads the PDF returned by the medication service. The file name joins the patient's Insz
    /// with today's local date as ddMMyyyy, with no separators.
    /// </summary>
    private async Task DownloadSchemaPdf()
    {
        try
        {
            var file = await MedicatieService.Getbase64File(AppState.CurrentPatient.Insz);
            await BlazorDownloadFileService.DownloadFile($"medicatie-{AppState.CurrentPatient.Insz}_{DateTime.Now:ddMMyyyy}.pdf", file, "application/pdf");
        }
        catch (ServiceException ex)
        {
            // A ServiceException whose message is exactly "FileNotFound" shows the file-not-found
            // text and any other message shows the generic error, both taken directly from the
            // static resource properties. Exceptions of other types are not caught here.
            var message = ex.Message == "FileNotFound" ? AppResources.BestandNietGevonden : AppResources.ErGingIetsMisError;
            toastService.ShowError(translator["ErGingIetsMisOpenenDocumentLabel"] + ": " + message);
        }
    }
}
