/*
 * Renders the observations list for the current patient with a period filter, a feedback side
 * panel and a floating action button, building the render tree by hand. OnInitializedAsync
 * redirects to login when no user is set; otherwise it calls LoadData. LoadData turns the chosen
 * period into a yyyyMMdd start date, fetches through the observation service, keeps only
 * patient-visible entries for a patient user, and sorts newest first. Changing a radio button
 * updates Filter and reruns LoadData. Clicking a card's feedback icon stores that observation in
 * ObservatieToCommentOn, which the side panel's header and ReageerKnop read on the next render.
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
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/OBSERVATIES")]
public class ObservatiePage : ComponentBase
{
    /// <summary>
    /// Added as a bare attribute to every element this page emits and repeated inside the markup
    /// constants below, so all three must keep the same value.
    /// </summary>
    private const string ScopeId = "b-jdklmi12jn";
    private const string LineBreak = "<br b-jdklmi12jn>";
    /// <summary>
    /// Raw SVG markup passed to AddMarkupContent, so it is inserted unescaped as the icon inside
    /// each card's feedback link.
    /// </summary>
    private const string FeedbackIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"64 64 384 384\" width=\"32\" height=\"32\" aria-hidden=\"true\" b-jdklmi12jn><path d=\"M408 64H96c-22.002 0-32 17.998-32 40v344l64-64h280c22.002 0 40-17.998 40-40V104c0-22.002-17.998-40-40-40zM198.4 242H160v-40h38.4v40zm76.8 0h-38.4v-40h38.4v40zm76.8 0h-38.4v-40H352v40z\" fill=\"currentColor\" b-jdklmi12jn></path></svg>";

    [Inject]
    private IFeedbackService FeedbackService { get; set; }

    [Inject]
    private IToastService toastService { get; set; }

    [Inject]
    IStringLocalizer<AppResources> translator { get; set; }

    /// <summary>
    /// Starts true so the Loading component shows its loading state until the first LoadData
    /// finishes; LoadData sets it on entry and clears it in finally, even after a failed fetch.
    /// </summary>
    public bool IsBusy { get; set; } = true;

    [Inject]
    private AppState AppState { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IObservatieService ObservatieService { get; set; }

    /// <summary>
    /// Null until the first successful load, and kept unchanged when a load throws
    /// ServiceException; BuildObservaties draws nothing while it is null and a message when it
    /// holds no items.
    /// </summary>
    private List<FullObservatie> Observaties { get; set; }

    /// <summary>
    /// Starts on LastMonth, so the first load covers one month and the matching radio button
    /// renders checked.
    /// </summary>
    private ParameterFilter Filter { get; set; } = new() { Period = PeriodFilter.LastMonth };

    /// <summary>
    /// Starts as an empty instance so the Slidein header and ReageerKnop can read Omschrijving and
    /// Id before any card is clicked.
    /// </summary>
    private FullObservatie ObservatieToCommentOn { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "filters tabpanel");
        builder.AddAttribute(2, ScopeId);
        // Each radio button goes through AddPeriodFilter with its own sequence number, which that
        // method opens as a region so its inner numbering can restart at 0.
        AddPeriodFilter(builder, 3, PeriodFilter.All, "filter-alle", "AlleLabel");
        AddPeriodFilter(builder, 4, PeriodFilter.LastWeek, "filter-week", "LaatsteWeekLabel");
        AddPeriodFilter(builder, 5, PeriodFilter.LastMonth, "filter-maand", "LaatsteMaandLabel");
        AddPeriodFilter(builder, 6, PeriodFilter.Lastsixmonth, "filter-semester", "LaatsteZesmaandLabel");
        builder.CloseElement();

        builder.OpenElement(7, "section");
        builder.AddAttribute(8, ScopeId);
        builder.OpenElement(9, "header");
        builder.AddAttribute(10, ScopeId);
        builder.OpenElement(11, "h3");
        builder.AddAttribute(12, "class", "screen-reader-only");
        builder.AddAttribute(13, ScopeId);
        builder.AddContent(14, translator["ObservatiesLabel"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenComponent<Loading>(15);
        builder.AddAttribute(16, "IsLoading", IsBusy);
        // BuildObservaties is handed over as child content, so it runs when Loading renders it
        // rather than here.
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildObservaties);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<FloatingActionButton>(18);
        builder.AddAttribute(19, "CurrentPageTitle", translator["ObservatiesLabel"]);
        builder.CloseComponent();

        builder.OpenComponent<Slidein>(20);
        builder.AddAttribute(21, "ExtraClasses", "full-height");
        builder.AddAttribute(22, "TargetedLink", "reageeronitem");
        // Reads ObservatieToCommentOn on every render, so after a feedback click the header names
        // the chosen observation; before that the empty instance supplies a null description,
        // which string.Format renders as nothing.
        builder.AddAttribute(23, "HeaderText", string.Format(translator["ReageerOmschrijving"], translator["ObservatieLabel"], ObservatieToCommentOn.Omschrijving));
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(slideinBuilder =>
        {
            slideinBuilder.OpenComponent<Shared.ReageerKnop.ReageerKnop>(0);
            slideinBuilder.AddAttribute(1, "CurrentPage", ObservatieToCommentOn.Omschrijving);
            slideinBuilder.AddAttribute(2, "EntityId", ObservatieToCommentOn.Id);
            slideinBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void AddPeriodFilter(RenderTreeBuilder builder, int sequence, PeriodFilter period, string id, string labelKey)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "name", "filter");
        builder.AddAttribute(2, "type", "radio");
        builder.AddAttribute(3, "value", "");
        builder.AddAttribute(4, "checked", Filter.Period == period);
        builder.AddAttribute(5, "id", id);
        // The lambda captures period, so each button sets its own value; an EventCallback created
        // with this as receiver re-renders the page after LoadData completes.
        builder.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async () =>
        {
            Filter.Period = period;
            await LoadData();
        }));
        builder.AddAttribute(7, ScopeId);
        builder.CloseElement();
        builder.OpenElement(8, "label");
        builder.AddAttribute(9, "for", id);
        builder.AddAttribute(10, ScopeId);
        builder.AddContent(11, translator[labelKey]);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void BuildObservaties(RenderTreeBuilder builder)
    {
        // Null means no load has succeeded yet, so nothing is drawn inside the Loading wrapper.
        if (Observaties == null)
            return;

        if (!Observaties.Any())
        {
            builder.OpenElement(0, "p");
            builder.AddAttribute(1, "class", "wgkcard");
            builder.AddAttribute(2, ScopeId);
            builder.AddContent(3, translator["GeenObservatiesLabel"]);
            builder.CloseElement();
            return;
        }

        builder.OpenElement(4, "ul");
        builder.AddAttribute(5, ScopeId);
        foreach (var observatie in Observaties)
        {
            // Every card reuses the same sequence numbers, and with no key set Blazor matches
            // cards between renders by position.
            builder.OpenElement(6, "li");
            builder.AddAttribute(7, "class", "wgkcard observatie-card");
            builder.AddAttribute(8, ScopeId);

            builder.OpenElement(9, "header");
            builder.AddAttribute(10, ScopeId);
            builder.OpenElement(11, "time");
            builder.AddAttribute(12, "datetime", observatie.Datum);
            builder.AddAttribute(13, ScopeId);
            builder.AddContent(14, observatie.Datum);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "p");
            builder.AddAttribute(16, "class", "full-omschrijving");
            builder.AddAttribute(17, ScopeId);
            // Type and second description are optional: a line break is added only next to a part
            // that is present, so a card with neither shows just Omschrijving.
            if (!string.IsNullOrEmpty(observatie.ObservatieType))
            {
                builder.AddContent(18, observatie.ObservatieType);
                builder.AddMarkupContent(19, LineBreak);
            }
            builder.AddContent(20, observatie.Omschrijving);
            if (!string.IsNullOrEmpty(observatie.Omschrijving2))
            {
                builder.AddMarkupContent(21, LineBreak);
                builder.AddContent(22, observatie.Omschrijving2);
            }
            builder.CloseElement();

            // Evaluated per card but depends only on the user's role and the current patient's
            // FeedbackEnabled flag.
            if (FeedbackShouldBeShown())
            {
                builder.OpenElement(23, "span");
                // The lambda captures this card's observatie, so the click stores that item for
                // the side panel.
                builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddFeedback_OnClick(observatie)));
                builder.AddAttribute(25, "class", "feedback-on-card");
                builder.AddAttribute(26, ScopeId);
                builder.OpenComponent<AnchorLink>(27);
                // This fragment matches the Slidein's TargetedLink value set in BuildRenderTree.
                builder.AddAttribute(28, "href", "#reageeronitem");
                builder.AddAttribute(29, "tabindex", "0");
                builder.AddAttribute(30, "aria-label", translator["FeedbackTitelLabel"]);
                builder.AddAttribute(31, "title", translator["FeedbackTitelLabel"]);
                builder.AddAttribute(32, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(0, FeedbackIcon)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            foreach (var detail in observatie.ObservatieDetails)
            {
                // The null-conditional reads pass null for a null detail, and AddContent renders
                // nothing for null, so the label still appears with an empty value.
                AddDetailField(builder, 33, "DatumLabel", detail?.Datum);
                AddDetailField(builder, 34, "InfoLabel", detail?.Info);
                AddDetailField(builder, 35, "StatusLabel", detail?.Status);

                // Compares references with the list's last element so the visibility icon follows
                // only the final detail; a card with no details gets no icon.
                var isLastDetail = ReferenceEquals(observatie.ObservatieDetails.Last(), detail);
                if (isLastDetail && AppState.CurrentUser.Role != "PATIENT")
                {
                    var visible = observatie.VisibleForPatient;
                    // The same translated text serves as alt, aria-label and title, so screen
                    // readers and tooltips agree with the open or crossed eye image.
                    var label = (string)translator[visible ? "ZichtbaarVoorPatient" : "NietZichtbaarVoorPatient"];

                    builder.OpenElement(36, "img");
                    builder.AddAttribute(37, "src", visible ? "Assets/fontawsome/eye-solid.svg" : "Assets/fontawsome/eye-slash-solid.svg");
                    builder.AddAttribute(38, "width", "32");
                    builder.AddAttribute(39, "alt", label);
                    builder.AddAttribute(40, "aria-label", label);
                    builder.AddAttribute(41, "title", label);
                    builder.AddAttribute(42, ScopeId);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Opens a region at the caller's sequence number so the three calls per detail, at 33, 34 and
    /// 35, don't clash with each other's inner numbering.
    /// </summary>
    private void AddDetailField(RenderTreeBuilder builder, int sequence, string labelKey, object value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, ScopeId);
        builder.OpenElement(2, "strong");
        builder.AddAttribute(3, ScopeId);
        builder.AddContent(4, translator[labelKey]);
        builder.CloseElement();
        builder.OpenElement(5, "p");
        builder.AddAttribute(6, ScopeId);
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private bool FeedbackShouldBeShown()
    {
        // Patient users never see the feedback link; other users see it only when the current
        // patient has feedback enabled.
        return AppState.CurrentUser.Role != "PATIENT" && AppState.CurrentPatient.FeedbackEnabled;
    }

    protected override async Task OnInitializedAsync()
    {
        // Sets the title before the login check, so it is set even when the page redirects.
        AppState.SetPageTitle(translator["ObservatiesLabel"]);
        if (AppState.CurrentUser == null)
        {
            // Passing true forces a full page load of the login route, and returning skips the
            // data fetch that needs CurrentPatient.
            NavigationManager.NavigateTo("/login", true);
            return;
        }

        await LoadData();
    }

    private async Task LoadData()
    {
        try
        {
            IsBusy = true;

            // Each PeriodFilter case overwrites this, and All sends null so the service gets no
            // start date. LastWeek formats today minus seven days as eight digits, year then month
            // then day. AddMonths clamps the day, so the 31st one month back lands on the last day
            // of a shorter month.
            var fromDate = string.Empty;
            switch (Filter.Period)
            {
                case PeriodFilter.All:
                    fromDate = null;
                    break;
                case PeriodFilter.LastWeek:
                    fromDate = DateTime.Now.AddDays(-7).ToString("yyyyMMdd");
                    break;
                case PeriodFilter.LastMonth:
                    fromDate = DateTime.Now.AddMonths(-1).ToString("yyyyMMdd");
                    break;
                case PeriodFilter.Lastsixmonth:
                    fromDate = DateTime.Now.AddMonths(-6).ToString("yyyyMMdd");
                    break;
            }

            var result = await ObservatieService.FetchObservaties(AppState.CurrentPatient.Insz, fromDate, null);

            // Patient users get only items flagged VisibleForPatient; every other role gets the
            // full payload, and BuildObservaties shows them the flag as an eye icon.
            if (AppState.CurrentUser.Role == "PATIENT")
                Observaties = new List<FullObservatie>(result.Payload.Where(c => c.VisibleForPatient));
            else
                Observaties = new List<FullObservatie>(result.Payload);

            // Sorts by CreationDate, newest first, after filtering; the displayed Datum text plays
            // no part in the order.
            Observaties = Observaties.OrderByDescending(o => o.CreationDate).ToList();
        }
        catch (ServiceException)
        {
            // Only ServiceException is caught; Observaties keeps its previous contents and the
            // finally block still ends the busy state.
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void AddFeedback_OnClick(FullObservatie observatie)
    {
        ObservatieToCommentOn = observatie;
    }
}
