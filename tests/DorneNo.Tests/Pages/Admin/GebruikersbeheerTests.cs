/*
 * Drives the administrator management page: loading its list page by page through the
 * infinite-scroll component, removing after a JS confirm, and adding through the form, with both
 * the backend's refusals and the page's own validation. Admin builds request models that seed
 * administrators straight through the API, so the page opens on known rows, and GetAdministrators
 * reads back what was stored.
 */
using Bunit;
using DorneNo.Model;
using DorneNo.Model.Requests;
using DorneNo.Tests.Support;
using DorneNo.Web.AdminPages.GebruikersbeheerPage;
using DorneNo.Web.wwwroot.Resources;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;

namespace DorneNo.Tests.Pages.Admin;

public class GebruikersbeheerTests : AdminPageTest
{
    public GebruikersbeheerTests(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>
    /// Every seeded administrator gets only the Monitor role and the name "Naam " followed by its
    /// id, which the row lookups below search for.
    /// </summary>
    private static AddAdministratorModel Admin(string id, string insz) => new()
    {
        Type = "administratorDTO", Id = id, Insz = insz, Naam = "Naam " + id, Voornaam = "Voornaam", Roles = new() { "Monitor" }
    };

    [Fact]
    public async Task TheDivisionsAdministratorsLoadPageByPageWhileScrolling()
    {
        var api = await SignInAsAdminAsync("admins", "FED");
        // The INSZ pads the index to five digits after 800101, so i = 3 gives 80010100003, eleven
        // digits in all.
        for (var i = 0; i < 11; i++)
        {
            await api.AddAdministrator(Admin("FED_scroll" + i, $"800101{i:D5}"));
        }

        var page = Render<GebruikersbeheerPage>();
        // The first page shows ten rows.
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll("li.table").Count), Wait);
        Assert.Contains("Federaal", page.Find("h3").TextContent);
        // Calls the JS-invokable handler directly, as the scroll observer would when its target
        // comes into view; InvokeAsync runs it on the renderer's dispatcher.
        await page.InvokeAsync(() => page.FindComponent<InfiniteScroll>().Instance.OnTargetReached());

        // Twelve rows: ten from the first page and two more from the second.
        page.WaitForAssertion(() => Assert.Equal(12, page.FindAll("li.table").Count), Wait);
        // An account with several roles shows them joined by a comma and a space.
        Assert.Contains("admin, divisionadmin", page.Markup);
    }

    [Fact]
    public async Task AnAdministratorIsRemovedOnlyAfterTheConfirm()
    {
        var api = await SignInAsAdminAsync("admins", "LIM");
        await api.AddAdministrator(Admin("LIM_weg", "80020200011"));
        // bUnit's JS interop answers the confirm dialog; its answer is switched before each
        // attempt below.
        var confirm = Context.JSInterop.Setup<bool>("confirm", _ => true);
        var page = Render<GebruikersbeheerPage>();
        var remove = () => page.FindAll("li.table").Single(li => li.TextContent.Contains("Naam LIM_weg")).QuerySelector("button").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Naam LIM_weg", page.Markup), Wait);

        // Refusing the confirm must leave the administrator stored.
        confirm.SetResult(false);
        await remove();
        Assert.Contains((await api.GetAdministrators(new PaginatedRequest())).Payload, a => a.Id == "LIM_weg");
        confirm.SetResult(true);
        await remove();

        page.WaitForAssertion(() => Assert.DoesNotContain("Naam LIM_weg", page.Markup), Wait);
        Assert.DoesNotContain((await api.GetAdministrators(new PaginatedRequest())).Payload, a => a.Id == "LIM_weg");
        // The confirm text is the label formatted with the first name, a space and the last name.
        Assert.Equal(string.Format(AppResources.AdminVerwijderenCheckLabel, "Voornaam Naam LIM_weg"), confirm.Invocations.Last().Arguments[0]);
    }

    /// <summary>
    /// Fills the add form and submits it; admin sets the #Admin checkbox, the only role these tests
    /// choose.
    /// </summary>
    private static async Task FillAsync(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page, string insz, string naam, bool admin)
    {
        await page.Find("#insz").ChangeAsync(new() { Value = insz });
        await page.Find("#naam").ChangeAsync(new() { Value = naam });
        await page.Find("#voornaam").ChangeAsync(new() { Value = "Lien" });
        await page.Find("#Admin").ChangeAsync(new() { Value = admin });
        await page.Find("form").SubmitAsync();
    }

    [Fact]
    public async Task AnAddedAdministratorIsShownAndStoredAndTheBackendsRefusalIsShown()
    {
        var api = await SignInAsAdminAsync("admins", "LIM");
        var page = Render<GebruikersbeheerPage>();
        page.WaitForAssertion(() => Assert.Contains("Dubois", page.Markup), Wait);

        // The backend refuses this INSZ as already in use, and the page shows that refusal.
        await FillAsync(page, "68080800814", "Claes", true);
        page.WaitForAssertion(() => Assert.Contains(AppResources.InszAlInGebuikErrorLabel, page.Markup), Wait);
        // A free INSZ with the same name then goes through.
        await FillAsync(page, "80030300022", "Claes", true);

        page.WaitForAssertion(() => Assert.Contains(page.FindAll("li.table"), li => li.TextContent.Contains("Claes") && li.TextContent.Contains("admin")), Wait);
        Assert.Contains(AppResources.GebruikerToegevoegdMessage, page.Markup);
        var stored = (await api.GetAdministrators(new PaginatedRequest())).Payload.Single(a => a.Naam == "Claes");
        Assert.Equal(new[] { AdminRoles.Admin }, stored.Roles);
        // The id of a new administrator starts with the division code and an underscore.
        Assert.StartsWith("LIM_", stored.Id);
    }

    [Fact]
    public async Task ANewAdministratorNeedsAnInszOfElevenDigitsANameAndARole()
    {
        var api = await SignInAsAdminAsync("admins", "LIM");
        var page = Render<GebruikersbeheerPage>();
        var before = (await api.GetAdministrators(new PaginatedRequest())).Payload.Count;

        // Ten digits, an empty name and no role give three errors at once; the unchanged count
        // shows nothing reached the API.
        await FillAsync(page, "8003030002", "", false);

        Assert.Contains(AppResources.InszOngeldigLabel, page.Markup);
        Assert.Contains(AppResources.NaamOngeldigLabel, page.Markup);
        Assert.Contains(AppResources.GelieveEenWaardeTeSelecterenLabel, page.Markup);
        Assert.Equal(before, (await api.GetAdministrators(new PaginatedRequest())).Payload.Count);
    }
}
