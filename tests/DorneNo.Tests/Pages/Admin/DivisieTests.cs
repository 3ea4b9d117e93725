/*
 * Tests the division choice page and the redirect that every admin page makes when no
 * administrator is signed in. The choosing tests sign in first, so the token store and AppState
 * already hold a token and the divisions, then poll Navigation for the page the choice leads to
 * and check the new token, the current division and the menu that Routing builds.
 */
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.AdminPages;
using DorneNo.Web.AdminPages.FeedbackbeheerPage;
using DorneNo.Web.AdminPages.GebruikersbeheerPage;
using DorneNo.Web.AdminPages.OrganisatiePage;
using DorneNo.Web.AdminPages.Toegangsrechten;
using DorneNo.Web.AdminPages.ZiekenhuisPage;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DorneNo.Tests.Pages.Admin;

public class DivisieTests : AdminPageTest
{
    public DivisieTests(StandInFixture standIn) : base(standIn)
    {
    }

    private Routing Routing => Context.Services.GetRequiredService<Routing>();

    [Fact]
    public async Task TheOnlyDivisionIsChosenAtOnceWithItsTokenAndAdminMenu()
    {
        await SignInAsAdminAsync("admin", "ANT");
        // Kept so the test can show that choosing a division replaces this token.
        var token = await Tokens.GetAsync("access_token");

        Render<DivisiePage>();

        // With only one division the page chooses it without a click and goes on to user
        // management.
        await Until(() => Navigation.Uri.EndsWith("beheer/gebruikersbeheer"));
        Assert.NotEqual(token, await Tokens.GetAsync("access_token"));
        Assert.NotNull(await Tokens.GetAsync("expires_in"));
        Assert.Equal("Antwerpen", AppState.CurrentDivision.FullName);
        // The title is the logged-in label followed directly by the division code, with no
        // separator added.
        Assert.Equal(AppResources.IngelogdBijLabel + "ANT", AppState.CurrentPageTitle);
        Assert.Contains(Routing.MenuItems, m => m.Id == "beheer/checkalive");
    }

    [Fact]
    public async Task OfSeveralDivisionsTheChosenFederaalGetsOnlyHospitalsAndOrganisations()
    {
        // This user may choose among three divisions, so the page waits for a click.
        await SignInAsAdminAsync("admins", "ANT");

        var page = Render<DivisiePage>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Antwerpen", "Limburg", "Federaal" },
            page.FindAll(".division-container li").Select(li => li.TextContent)), Wait);
        // Index 2 is the third item, Federaal.
        await page.FindAll(".division-container li")[2].ClickAsync(new());

        await Until(() => Navigation.Uri.EndsWith("beheer/ziekenhuisbeheer"));
        Assert.Equal("FED", AppState.CurrentDivision.Name);
        // For FED the menu holds just these two items, in this order.
        Assert.Equal(new[] { "beheer/ziekenhuisbeheer", "beheer/organisatiesbeheer" }, Routing.MenuItems.Select(m => m.Id));
    }

    [Fact]
    public async Task AnUnknownDivisionShowsItsNameAndIsRefusedBeforeTheTokensChange()
    {
        await SignInAsAdminAsync("admins", "ANT");
        var token = await Tokens.GetAsync("access_token");
        // AppState.Divisions is static and outlives this test, so the full list is kept here and
        // put back in finally.
        var divisions = AppState.Divisions;
        // Drops LIM from the known list while the page still offers it, so clicking it finds no
        // division.
        AppState.Divisions = divisions.Where(d => d.Name != "LIM").ToList();
        try
        {
            var page = Render<DivisiePage>();
            // The unknown division is shown by its code, since no full name is known for it.
            page.WaitForAssertion(() => Assert.Contains(page.FindAll(".division-container li"), li => li.TextContent == "LIM"), Wait);
            await page.FindAll(".division-container li").Single(li => li.TextContent == "LIM").ClickAsync(new());

            page.WaitForAssertion(() => Assert.Contains(AppResources.ErGingIetsMisLabel, page.Markup), Wait);
            // A refused choice leaves both the token and the current division as they were.
            Assert.Equal(token, await Tokens.GetAsync("access_token"));
            Assert.Equal("ANT", AppState.CurrentDivision.Name);
        }
        finally
        {
            AppState.Divisions = divisions;
        }
    }

    [Theory]
    [InlineData(typeof(DivisiePage))]
    [InlineData(typeof(GebruikersbeheerPage))]
    [InlineData(typeof(OrganisatiesPage))]
    [InlineData(typeof(ZiekenhuisPage))]
    [InlineData(typeof(ToegangsrechtenPage))]
    [InlineData(typeof(FeedbackbeheerPage))]
    [InlineData(typeof(CheckAlivePage))]
    public void WithoutAnAdministratorEveryAdminPageSendsToTheAdminLogin(Type page)
    {
        // Renders the page type on its own, without signing in first.
        Context.Render(builder =>
        {
            builder.OpenComponent(0, page);
            builder.CloseComponent();
        });

        // Checked at once, without a wait, so the redirect happens during the first render.
        Assert.EndsWith("/login?role=admin", Navigation.Uri);
    }
}
