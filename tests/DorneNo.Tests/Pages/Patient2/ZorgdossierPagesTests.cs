/*
 * Tests the wound care and infusion therapy pages, which open one care dossier of their type, add
 * a submenu item per dossier and show the dossier's data in tabs. Tests that start with OpenAsync
 * use the fixture's backend and check the navigation, the AppState page title and the menu event.
 * The other tests answer requests through Fake to drive empty, null and failing backend answers.
 * One theory renders either page through DynamicComponent, so the same steps cover both.
 */
using System.Net;
using Blazored.Toast;
using Bunit;
using DorneNo.Model;
using DorneNo.Tests.Pages.Patient;
using DorneNo.Tests.Support;
using DorneNo.Web.Common;
using DorneNo.Web.Pages.InfuusTherapie;
using DorneNo.Web.Pages.WondZorgPage;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace DorneNo.Tests.Pages.Patient2;

public class ZorgdossierPagesTests : PatientPageTest
{
    public ZorgdossierPagesTests(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>
    /// Both null and "main" count as no dossier id, so the page must go to the first dossier.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("main")]
    public async Task WoundCareWithoutAnIdOpensTheFirstDossierAndAddsOneSubmenuItemPerDossier(string dossierId)
    {
        await OpenAsync("patient", Jan);
        AddMenuItemsEventArgs submenu = null;
        // The page raises ExtraMenuItemsRequested with its submenu; the handler keeps the last
        // event for the asserts.
        AppState.ExtraMenuItemsRequested += (_, e) => submenu = e;

        var page = Context.Render<WondZorgPage>(p => p.Add(x => x.DossierId, dossierId));

        // Navigation ends at the first dossier's id.
        page.WaitForAssertion(() => Assert.EndsWith("/zorgdossier/Wondzorg/WZ-1", Navigation.Uri), Wait);
        // The submenu sits under the type's main item and has one entry per dossier, in the
        // backend's order.
        Assert.Equal("zorgdossier/Wondzorg/main", submenu.ParentId);
        Assert.Equal(new[] { "zorgdossier/Wondzorg/WZ-1", "zorgdossier/Wondzorg/WZ-2" }, submenu.MenuItems.Select(i => i.Id));
        // Navigating does not set the component's parameter in this test, so it renders again with
        // the id the page navigated to.
        page.Render(p => p.Add(x => x.DossierId, "WZ-1"));
        page.WaitForAssertion(() => Assert.Contains("Reinigen met fysiologisch water", page.Markup), Wait);
        // The page title is the opened dossier's title.
        Assert.Equal("Wonde rechterhiel", AppState.CurrentPageTitle);
    }

    [Fact]
    public async Task WoundCareTabsShowTheDossiersData()
    {
        await OpenAsync("patient", Jan);
        var page = Context.Render<WondZorgPage>(p => p.Add(x => x.DossierId, "WZ-1"));
        page.WaitForAssertion(() => Assert.Contains("Alginaat aanbrengen", page.Markup), Wait);

        // Each tab loads its own section, so each check waits for its data after the click.
        await page.Find("label[for=radio-time]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Granulatie", page.Find("section.time").TextContent), Wait);
        await page.Find("label[for=radio-fotos]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("section.fotos img").Count), Wait);
        await page.Find("label[for=radio-parameters]").ClickAsync(new());
        // The parameters tab draws the wound length graph with both values, in this order.
        await UntilGraph("Wondlengte", g => g["Wondlengte"].SequenceEqual(new[] { 3.5, 2.8 }));
        await page.Find("label[for=radio-documenten]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Wondverslag", page.Find("section.documenten").TextContent), Wait);
    }

    [Fact]
    public async Task InfusionOpensTheDossierOfTheLinkWithItsTabs()
    {
        await OpenAsync("doctor", Jan);
        var page = Context.Render<InfuusTherapiePage>(p => p.Add(x => x.DossierId, "IT-1"));

        page.WaitForAssertion(() => Assert.Contains("Spoelen met 10 ml NaCl", page.Markup), Wait);
        // An explicit dossier id opens directly, with no navigation.
        Assert.Empty(Navigation.History);
        await page.Find("label[for=radio-parameters]").ClickAsync(new());
        await UntilGraph("Bovendruk", g => g["Bovendruk"].SequenceEqual(new double[] { 128 }) && g["Onderdruk"].SequenceEqual(new double[] { 79 }));
        await page.Find("label[for=radio-fotos]").ClickAsync(new());
        // A dossier without photos shows the no-data text.
        page.WaitForAssertion(() => Assert.Contains("Geen gegevens", page.Find("section.fotos").TextContent), Wait);
    }

    /// <summary>
    /// An empty list, a null body and a server error must each end the loading state.
    /// </summary>
    [Theory]
    [InlineData("[]")]
    [InlineData("null")]
    [InlineData("{}", 500)]
    public void WithNoDossiersOrAFailingBackendTheDossierPagesStopLoading(string answer, int status = 200)
    {
        // Only the dossier requests get the case's answer; every other request gets an empty list.
        Fake(r => r.RequestUri.AbsolutePath.Contains("/zorgdossiers/") ? FakeApiHandler.Json(answer, (HttpStatusCode)status) : FakeApiHandler.Json("[]"));

        var wondzorg = Context.Render<WondZorgPage>();
        var infuus = Context.Render<InfuusTherapiePage>();

        wondzorg.WaitForAssertion(() => Assert.Empty(wondzorg.FindAll(".loadingspinner")), Wait);
        infuus.WaitForAssertion(() => Assert.Empty(infuus.FindAll(".loadingspinner")), Wait);
        // With no dossier to open, neither page navigates.
        Assert.Empty(Navigation.History);
    }

    [Theory]
    [InlineData(typeof(WondZorgPage), "Wondzorg")]
    [InlineData(typeof(InfuusTherapiePage), "Infuustherapie")]
    public async Task ATabThatFailsToLoadShowsTheErrorAndAnotherDossierStillOpens(Type pageType, string type)
    {
        // By path: the type's dossier list, a failing parameters call and an empty treatment
        // answer; anything else gets an empty list.
        Fake(r => r.RequestUri.AbsolutePath switch
        {
            var path when path.EndsWith("/" + type) => FakeApiHandler.Json("[{\"Id\":\"D-1\",\"Titel\":\"Eerste\"},{\"Id\":\"D-2\",\"Titel\":\"Tweede\"}]"),
            var path when path.EndsWith("/parameters") => FakeApiHandler.Json("{}", HttpStatusCode.InternalServerError),
            var path when path.EndsWith("/behandeling") => FakeApiHandler.Json("{}"),
            _ => FakeApiHandler.Json("[]")
        });
        // The toasts render as a root of their own, since DynamicComponent hosts only the page.
        var toasts = Context.Render<BlazoredToasts>();
        // DynamicComponent lets one test body render either page type with the same DossierId
        // parameter.
        var page = Context.Render<DynamicComponent>(p => p.Add(x => x.Type, pageType).Add(x => x.Parameters, new Dictionary<string, object> { ["DossierId"] = "D-1" }));
        page.WaitForAssertion(() => Assert.Equal("Eerste", AppState.CurrentPageTitle), Wait);

        await page.Find("label[for=radio-parameters]").ClickAsync(new());
        // The failed tab shows the fetch error as a toast, and its spinner is gone.
        toasts.WaitForAssertion(() => Assert.Contains(AppResources.ErGingIetsMisOphalenDataError, toasts.Markup), Wait);
        Assert.Empty(page.FindAll(".loadingspinner"));
        // Opening the second dossier after the failure shows the page still works.
        page.Render(p => p.Add(x => x.Parameters, new Dictionary<string, object> { ["DossierId"] = "D-2" }));
        page.WaitForAssertion(() => Assert.Equal("Tweede", AppState.CurrentPageTitle), Wait);
    }

    [Fact]
    public void CareInstructionsShowTheirTextAsWritten()
    {
        // The description contains HTML tags, to check that it is shown as written.
        var instructie = new FullZorgInstructie { DatumBegin = new DateTime(2025, 5, 1), Beschrijving = "Verband <b>dagelijks</b> wisselen" };

        var page = Context.Render<DorneNo.Web.Pages.InfuusTherapie.BehandelingPage>(p => p.Add(x => x.FullZorgInstructies, new List<FullZorgInstructie> { instructie }));

        // TextContent contains the literal tags only if the page rendered the string as text
        // rather than as HTML.
        Assert.Contains(instructie.Beschrijving, page.Find("section.behandeling").TextContent);
    }
}
