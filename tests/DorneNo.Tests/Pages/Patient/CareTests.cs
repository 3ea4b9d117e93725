/*
 * Renders the patient pages after OpenAsync, or against a Fake HTTP handler whose Page helper
 * answers each request with the given number of items for the list it asks for. ScrollToEnd plays
 * the part of the scroll observer by calling OnTargetReached on a list's InfiniteScroll. The
 * paging tests count the requests in fake.Sent and read query values such as PreviouslyFetchedIds
 * and the page size, to show when and how the pages ask for more.
 */
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages;
using DorneNo.Web.Pages.KatzAndWeckxPage;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;

namespace DorneNo.Tests.Pages.Patient;

/// <summary>The care, allergies, profiles and statuses pages, and the paging of their lists.</summary>
public class CareTests : PatientPageTest
{
    public CareTests(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>
    /// list picks the InfiniteScroll by its position in render order; 0 is the first on the page.
    /// </summary>
    private static Task ScrollToEnd(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, int list = 0)
        => page.InvokeAsync(() => page.FindComponents<InfiniteScroll>()[list].Instance.OnTargetReached());

    [Fact]
    public async Task TheCareTabsShowCurrentAndHistoricCare()
    {
        await OpenAsync("patient", Jan);
        var page = Render<ZorgenPage>();
        page.WaitForAssertion(() => Assert.Contains("Wondzorg", page.Markup), Wait);
        // Historic care is not shown by default.
        Assert.DoesNotContain("Hygiënische zorg", page.Markup);

        // A change with empty arguments is enough to select the radio filter.
        await page.Find("#filter-historisch").ChangeAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Hygiënische zorg", page.Markup), Wait);
        Assert.DoesNotContain("Wondzorg", page.Markup);
    }

    [Fact]
    public async Task ACareTabTakenFromItsCacheStillLoadsItsMoreItems()
    {
        // Twelve current and three historic items; the path's ending tells which tab a request is
        // for.
        var fake = Fake(request => Page(request, request.RequestUri.AbsolutePath.EndsWith("actueel") ? 12 : 3));
        var page = Render<ZorgenPage>();
        // Ten of the twelve come on the first page.
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll(".zorg-card").Count), Wait);
        await page.Find("#filter-historisch").ChangeAsync(new());
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".zorg-card").Count), Wait);

        // Back to current care: the tab comes from its cache, and only the scroll below asks for
        // its remaining items.
        await page.Find("#filter-huidig").ChangeAsync(new());
        await ScrollToEnd(page);

        page.WaitForAssertion(() => Assert.Equal(12, page.FindAll(".zorg-card").Count), Wait);
        // Three requests in all: the first current page, the historic page and the next current
        // page, so switching back sent none.
        Assert.Equal(3, fake.Sent.Count);
    }

    [Fact]
    public async Task AllergiesAndDiseasesShowPerPeriod()
    {
        await OpenAsync("doctor", Jan);
        var page = Render<AllergieenPage>();
        page.WaitForAssertion(() => Assert.Contains("MRSA", page.Markup), Wait);
        var current = page.FindAll(".allergie-card h4").Select(h => h.TextContent).ToArray();
        Assert.Contains("Latex", current);
        Assert.Contains("Penicilline", current);
        Assert.DoesNotContain("Pollen", current);

        // Switching to the history filter replaces the current cards with the historic ones.
        await page.Find("#filter-historiek").ChangeAsync(new());
        page.WaitForAssertion(() => Assert.Equal("Pollen", page.Find(".allergie-card h4").TextContent), Wait);
        Assert.Equal("Influenza", page.Find(".aandoening-card h4").TextContent);
    }

    [Fact]
    public async Task ScrollingLoadsTheItemsNotShownYetTillThereAreNoMore()
    {
        // Fifteen allergies and no diseases.
        var fake = Fake(request => Page(request, request.RequestUri.AbsolutePath.EndsWith("allergieen") ? 15 : 0));
        var page = Render<AllergieenPage>();
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll(".allergie-card").Count), Wait);

        await ScrollToEnd(page);
        // Fifteen after one more page; the second scroll below finds nothing left.
        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".allergie-card").Count), Wait);
        await ScrollToEnd(page);

        // Only one request carried PreviouslyFetchedIds, so the scroll after the last item sent
        // none.
        var more = fake.Sent.Where(s => s.Uri.Query.Contains("PreviouslyFetchedIds")).ToList();
        // The ten shown ids are joined with ";" (encoded %3B), each followed by one, so the list
        // ends with a separator.
        Assert.Contains("PreviouslyFetchedIds=1%3B2%3B3%3B4%3B5%3B6%3B7%3B8%3B9%3B10%3B", Assert.Single(more).Uri.Query);
        // Fifteen distinct titles show that the second page brought no repeats.
        Assert.Equal(15, page.FindAll(".allergie-card h4").Select(h => h.TextContent).Distinct().Count());
    }

    [Fact]
    public async Task AnAllergyFilterTakenFromItsCacheStillLoadsItsMoreItems()
    {
        // Here the query's ACTUEEL value, not the path, tells current from historic.
        Fake(request => Page(request, request.RequestUri.Query.Contains("ACTUEEL") ? 12 : 3));
        var page = Render<AllergieenPage>();
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll(".allergie-card").Count), Wait);
        await page.Find("#filter-historiek").ChangeAsync(new());
        page.WaitForAssertion(() => Assert.Equal(3, page.FindAll(".allergie-card").Count), Wait);

        await page.Find("#filter-actueel").ChangeAsync(new());
        await ScrollToEnd(page);

        page.WaitForAssertion(() => Assert.Equal(12, page.FindAll(".allergie-card").Count), Wait);
    }

    [Fact]
    public async Task ThePatientAndTheDoctorSeeTheProfiles()
    {
        await OpenAsync("patient", Jan);
        var page = Render<KatzAndWeckxPage>();
        page.WaitForAssertion(() => Assert.Contains("Katz B", page.Markup), Wait);
        Assert.NotEmpty(page.FindComponents<KatzAndWeckxPagePatientComponent>());
        Assert.Empty(page.FindComponents<KatzAndWeckxPageAdminComponent>());

        // Reopening as the doctor and rendering again swaps in the admin component.
        await OpenAsync("doctor", Jan);
        page = Render<KatzAndWeckxPage>();
        page.WaitForAssertion(() => Assert.Contains("Katz A", page.Markup), Wait);
        Assert.NotEmpty(page.FindComponents<KatzAndWeckxPageAdminComponent>());
        Assert.Empty(page.FindComponents<KatzAndWeckxPagePatientComponent>());
    }

    [Fact]
    public async Task MoreProfilesAreLoadedAPageAtATime()
    {
        // Twenty-five profiles come as 10, 20 and finally 25 over two scrolls.
        var fake = Fake(request => Page(request, 25));
        var page = Render<KatzAndWeckxPage>();
        page.WaitForAssertion(() => Assert.Contains("Profiel 10", page.Markup), Wait);

        await ScrollToEnd(page);
        page.WaitForAssertion(() => Assert.Contains("Profiel 20", page.Markup), Wait);
        await ScrollToEnd(page);

        page.WaitForAssertion(() => Assert.Contains("Profiel 25", page.Markup), Wait);
        // Every request asked for a page size of 10.
        Assert.All(fake.Sent, s => Assert.Equal("10", PageSize(s.Uri)));
    }

    [Fact]
    public async Task TheDoctorSeesTheStatuses()
    {
        await OpenAsync("doctor", Jan);
        var page = Render<UitZorg>();

        // Only the first two statuses are compared, in their order.
        page.WaitForAssertion(() => Assert.Equal(new[] { "In zorg", "Uit zorg" }, page.FindAll(".uitzorg-card h4").Select(h => h.TextContent).Take(2)), Wait);
    }
}
