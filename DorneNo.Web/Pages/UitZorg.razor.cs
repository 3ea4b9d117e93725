/*
 * Shows the current patient's statuses as cards and loads further pages as the user scrolls.
 * OnInitializedAsync redirects to login when no user is set; otherwise LoadData fetches the first
 * page and records whether more exist. The InfiniteScroll component watches an empty paragraph
 * placed after the list. When that paragraph is reached, it calls LoadMoreItems, which sends the
 * known ids and count to the service and appends the returned page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using DorneNo.Model;
using DorneNo.Services;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.Shared.LoadingIndicator;
using DorneNo.Web.wwwroot.Resources;

namespace DorneNo.Web.Pages;

[Route("/STATUS_UIT_ZORG")]
public class UitZorg : ComponentBase
{
    private const string ScopeId = "b-xff95plck4";

    /// <summary>
    /// False until LoadData succeeds, so LoadMoreItems does nothing before the first page arrives;
    /// each kept page response updates it.
    /// </summary>
    private bool _hasMoreItems;
    public bool IsBusy { get; set; } = true;

    [Inject] private IToastService toastService { get; set; }
    [Inject] private IStringLocalizer<AppResources> translator { get; set; }
    [Inject] private AppState AppState { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    [Inject] private IStatusService StatusService { get; set; }

    /// <summary>
    /// Null until the first load succeeds, and stays null if it fails, leaving the section empty.
    /// </summary>
    List<FullStatus> Statussen;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Loading>(0);
        builder.AddAttribute(1, "IsLoading", IsBusy);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildStatussen);
        builder.CloseComponent();

        builder.OpenComponent<FloatingActionButton>(3);
        builder.AddAttribute(4, "CurrentPageTitle", translator["UitZorgMenu"]);
        builder.CloseComponent();
    }

    private void BuildStatussen(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, ScopeId);
        if (Statussen != null)
        {
            // An empty first page shows a message and never sets up InfiniteScroll, so no further
            // pages are requested.
            if (Statussen.Count == 0)
            {
                builder.OpenElement(2, "p");
                builder.AddAttribute(3, ScopeId);
                builder.AddContent(4, translator["GeenStatusBeschikbaar"]);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<Sve.Blazor.InfiniteScroll.Components.InfiniteScroll>(5);
                builder.AddAttribute(6, "ObserverTargetId", "observerTarget");
                // The bool argument is ignored; every trigger goes through LoadMoreItems, which
                // checks _hasMoreItems itself.
                builder.AddAttribute(7, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, _ => LoadMoreItems()));
                builder.AddAttribute(8, "ChildContent", (RenderFragment)BuildStatusList);
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
    }

    private void BuildStatusList(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "p-0");
        builder.AddAttribute(2, ScopeId);
        foreach (var status in Statussen)
        {
            builder.OpenComponent<UitZorgCard>(3);
            builder.AddAttribute(4, "status", status);
            builder.CloseComponent();
        }
        builder.CloseElement();
        // Placed after the list so it moves down as items are appended; its id must match the
        // ObserverTargetId passed to InfiniteScroll.
        builder.AddMarkupContent(5, "<p id=\"observerTarget\" b-xff95plck4></p>");
    }

    protected override async Task OnInitializedAsync()
    {
        AppState.SetPageTitle(translator["UitZorgMenu"]);
        if (AppState.CurrentUser == null)
        {
            // Forces a full page load of the login route and skips the fetch, which needs
            // CurrentPatient.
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
            var response = await StatusService.FetchStatussen(AppState.CurrentPatient.Insz);
            _hasMoreItems = response.HasMore;
            Statussen = response.Payload;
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
        if (!_hasMoreItems)
        {
            return;
        }

        try
        {
            // Joins every loaded id with a trailing semicolon, so ids 4 and 7 become "4;7;" and an
            // empty list gives an empty string.
            var ids = Statussen.Select(c => c.Id).Aggregate(string.Empty, (current, id) => current + $"{id};");
            // Sent along with the ids as the current list length; with ten items loaded the
            // service receives 10.
            var count = Statussen.Count;
            var response = await StatusService.LoadMore(AppState.CurrentPatient.Insz, count, ids);
            // No lock or in-flight flag is used, so two overlapping triggers can both fetch the
            // same page; the one that returns after the other has added it drops it.
            if (count != Statussen.Count)
            {
                return;
            }
            // Updated only when the page is kept, so a dropped response leaves the flag as the
            // other request set it.
            _hasMoreItems = response.HasMore;
            // Results are appended in place.
            Statussen.AddRange(response.Payload);
        }
        catch (ServiceException)
        {
            // On failure _hasMoreItems is unchanged, so the next time the target is reached the
            // same page is requested again.
            toastService.ShowError(translator["ErGingIetsMisOphalenDataError"]);
        }
    }
}
