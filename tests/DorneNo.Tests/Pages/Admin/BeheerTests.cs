/*
 * Drives the access-rights matrix, the feedback-role page and the status page through bUnit, then
 * reads back with the same signed-in API client what the pages stored. Each test first calls
 * SignInAsAdminAsync, which fills the token store and AppState, and only then renders, because an
 * admin page rendered with no administrator sends the browser to the admin login. The pages load
 * and save over HTTP asynchronously, so every check of the markup waits with WaitForAssertion and
 * the shared Wait timeout.
 */
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.AdminPages;
using DorneNo.Web.AdminPages.FeedbackbeheerPage;
using DorneNo.Web.AdminPages.Toegangsrechten;
using DorneNo.Web.wwwroot.Resources;
using Xunit;

namespace DorneNo.Tests.Pages.Admin;

public class BeheerTests : AdminPageTest
{
    public BeheerTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task SavingTheMatrixGrantsAndRemovesTheChangedRightsWithIdsCutTo40Characters()
    {
        var api = await SignInAsAdminAsync("admins", "LIM");
        var page = Render<ToegangsrechtenPage>();
        // Picks the row whose header cell is exactly the tab's label and returns that row's
        // role-th input, counted from 0 in column order.
        AngleSharp.Dom.IElement Box(string tab, int role) => page.FindAll("tbody tr").Single(tr => tr.QuerySelector("th").TextContent == tab).QuerySelectorAll("input")[role];
        // Waits for the whole matrix to load, using the last row as proof, before any box is read.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tbody th"), th => th.TextContent == "Contactpersonen toegang beheer"), Wait);
        // This box starts ticked, so unticking it below is a removal and not a no-op.
        Assert.True(Box("Medicatie info", 0).HasAttribute("checked"));

        // One removal and two grants: the assertions below expect ARTS gone from MEDICATIE_INFO, a
        // ZORGTEAM right added there and a MAATSCHAPPELIJK_WERKER right added to the contacts row.
        await Box("Medicatie info", 0).ChangeAsync(new() { Value = false });
        await Box("Medicatie info", 3).ChangeAsync(new() { Value = true });
        await Box("Contactpersonen toegang beheer", 5).ChangeAsync(new() { Value = true });
        await page.Find("button.submitbtn").ClickAsync(new());

        // The success label only appears once the save call has returned, so the stored state is
        // read after it.
        page.WaitForAssertion(() => Assert.Contains(AppResources.UpdateSuccesvolLabel, page.Markup), Wait);
        var stored = await api.GetAllDossierOnderdelenAdmin();
        var medicatie = stored.Single(o => o.Id == "MEDICATIE_INFO").DossierRechten;
        Assert.DoesNotContain(medicatie, r => r.RolId == "ARTS");
        // A new right's id is the part id, two underscores and the role id;
        // MEDICATIE_INFO__ZORGTEAM has 24 characters, so nothing is cut.
        Assert.Contains(medicatie, r => r.Id == "MEDICATIE_INFO__ZORGTEAM" && r.Division == "LIM");
        // Worked cut: CONTACTPERSONEN_TOEGANG_BEHEER has 30 characters, and with "__" that makes
        // 32, leaving 8 of the 40 for the role, so MAATSCHAPPELIJK_WERKER becomes MAATSCHA.
        Assert.Contains(stored.Single(o => o.Id == "CONTACTPERSONEN_TOEGANG_BEHEER").DossierRechten,
            r => r.Id == "CONTACTPERSONEN_TOEGANG_BEHEER__MAATSCHA" && r.RolId == "MAATSCHAPPELIJK_WERKER");
        // After the save the box shows the stored state and the submit button is no longer
        // rendered.
        Assert.False(Box("Medicatie info", 0).HasAttribute("checked"));
        Assert.Empty(page.FindAll("button.submitbtn"));
    }

    [Fact]
    public async Task ABoxTickedWhileSavingLetsTheSaveFinish()
    {
        var api = await SignInAsAdminAsync("admins", "LIM");
        var page = Render<ToegangsrechtenPage>();
        AngleSharp.Dom.IElement Box(int role) => page.FindAll("tbody tr").Single(tr => tr.QuerySelector("th").TextContent == "Verslagen").QuerySelectorAll("input")[role];
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tbody th"), th => th.TextContent == "Verslagen"), Wait);

        // Ticks column 3 so that there is a change to save.
        await Box(3).ChangeAsync(new() { Value = true });
        // In one turn of the renderer, so the second box is ticked while the first change is on its way.
        await page.InvokeAsync(async () =>
        {
            // Not awaited yet: the click starts the save, and the second tick is made while that
            // save is still pending.
            var saving = page.Find("button.submitbtn").ClickAsync(new());
            await Box(2).ChangeAsync(new() { Value = true });
            // Awaiting the save last shows that it completes even though a box changed during it.
            await saving;
        });

        page.WaitForAssertion(() => Assert.Contains(AppResources.UpdateSuccesvolLabel, page.Markup), Wait);
        // Only the first tick is checked in storage; column 3 maps to ZORGTEAM, as in the test
        // above.
        Assert.Contains((await api.GetAllDossierOnderdelenAdmin()).Single(o => o.Id == "VERSLAGEN").DossierRechten, r => r.RolId == "ZORGTEAM");
    }

    [Fact]
    public async Task ThePatientFoundByInszGetsTheTickedFeedbackRoles()
    {
        var api = await SignInAsAdminAsync("admin", "ANT");
        var page = Render<FeedbackbeheerPage>();

        // The first form searches; the last h3 showing the number means that patient was found.
        await page.Find("#insz").ChangeAsync(new() { Value = "55120300318" });
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("55120300318", page.FindAll("h3").Last().TextContent), Wait);
        // The found patient starts with the doctor box ticked.
        Assert.True(page.Find("#checkbox-arts").HasAttribute("checked"));
        await page.Find("#checkbox-patient").ChangeAsync(new() { Value = false });
        await page.Find("#checkbox-pharmacist").ChangeAsync(new() { Value = true });
        // Read before the save so that this second patient's roles can be shown unchanged
        // afterwards.
        var other = (await api.FindFeedbackToegelatenRol("48031500236")).FeedbackToegelatenRollen;
        // Typed, not searched: the form still shows the patient found.
        await page.Find("#insz").ChangeAsync(new() { Value = "48031500236" });
        // The second form saves the roles; the first form is the search submitted above.
        await page.FindAll("form")[1].SubmitAsync();

        page.WaitForAssertion(() => Assert.Contains(AppResources.UpdateSuccesvolLabel, page.Markup), Wait);
        // Patient unticked and pharmacist ticked leave ARTS and APOTHEKER, in this order, on the
        // patient found, not on the number typed.
        Assert.Equal(new[] { "ARTS", "APOTHEKER" }, (await api.FindFeedbackToegelatenRol("55120300318")).FeedbackToegelatenRollen);
        Assert.Equal(other, (await api.FindFeedbackToegelatenRol("48031500236")).FeedbackToegelatenRollen);
    }

    [Fact]
    public async Task EveryDivisionsDatabaseAndTheDriverReportTheirStatus()
    {
        await SignInAsAdminAsync("admin", "ANT");

        var page = Render<CheckAlivePage>();

        // One heading per division database, in this order, and one for the driver.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Database: Antwerpen", "Database: Limburg", "Database: Federaal", "Database: Driver" },
            page.FindAll("h4").Select(h => h.TextContent)), Wait);
        // Four SUCCESS lines, one for each heading.
        Assert.Equal(4, page.FindAll("li").Count(li => li.TextContent == "status: SUCCESS"));
        Assert.Contains("database name: dorneno_lim", page.Markup);
    }
}
