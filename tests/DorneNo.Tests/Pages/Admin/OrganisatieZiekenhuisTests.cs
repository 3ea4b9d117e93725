/*
 * Covers organisation and hospital management: adding, editing and removing through each page's
 * form and row buttons, and which sign-ins get the form at all. SubmitAsync fills the form that
 * both pages share, whose number field differs per page (#kbo or #Riziv), and Row finds a list row
 * by its name. The stored lists are read back through the API to check that ids stay fixed and
 * names change.
 */
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.AdminPages.OrganisatiePage;
using DorneNo.Web.AdminPages.ZiekenhuisPage;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace DorneNo.Tests.Pages.Admin;

public class OrganisatieZiekenhuisTests : AdminPageTest
{
    public OrganisatieZiekenhuisTests(StandInFixture standIn) : base(standIn)
    {
    }

    private static async Task SubmitAsync(IRenderedComponent<IComponent> page, string naam, string nummerId, string nummer)
    {
        await page.Find("#naam").ChangeAsync(new() { Value = naam });
        await page.Find(nummerId).ChangeAsync(new() { Value = nummer });
        // Dates go in as yyyy-MM-dd strings, the value format of an HTML date input.
        await page.Find("#startdatum").ChangeAsync(new() { Value = "2025-01-01" });
        await page.Find("#einddatum").ChangeAsync(new() { Value = "2026-12-31" });
        await page.Find("form").SubmitAsync();
    }

    /// <summary>
    /// Single throws when the text matches no row or more than one, so every lookup also asserts
    /// the name is unique on the page.
    /// </summary>
    private static IElement Row(IRenderedComponent<IComponent> page, string naam) => page.FindAll("li.table").Single(li => li.TextContent.Contains(naam));

    [Fact]
    public async Task ADivisionAdministratorAddsEditsAndRemovesAnOrganisation()
    {
        var api = await SignInAsAdminAsync("admin", "ANT");
        var page = Render<OrganisatiesPage>();
        page.WaitForAssertion(() => Assert.Contains("Woonzorgcentrum De Vijver", page.Markup), Wait);

        await SubmitAsync(page, "Thuiszorg Zuid", "#kbo", "0555666777");
        page.WaitForAssertion(() => Assert.Contains("Thuiszorg Zuid", page.Markup), Wait);
        var added = (await api.FetchAllToegelatenOrganisaties()).Single(o => o.Naam == "Thuiszorg Zuid");
        // A new id is the division code, a dash and ten lowercase letters or digits.
        Assert.Matches(new Regex("^ANT-[0-9a-z]{10}$"), added.Id);

        // On an organisation row the first button edits and the second removes.
        await Row(page, "Thuiszorg Zuid").QuerySelectorAll("button")[0].ClickAsync(new());
        await SubmitAsync(page, "Thuiszorg Zuid-Oost", "#kbo", "0555666777");
        // Exactly one row contains "Thuiszorg Zuid", which "Thuiszorg Zuid-Oost" does too, so the
        // edit replaced the row and added none.
        page.WaitForAssertion(() => Assert.Single(page.FindAll("li.table"), li => li.TextContent.Contains("Thuiszorg Zuid")), Wait);
        // The stored entry with the same id now has the new name.
        Assert.Equal("Thuiszorg Zuid-Oost", Assert.Single(await api.FetchAllToegelatenOrganisaties(), o => o.Id == added.Id).Naam);

        await Row(page, "Thuiszorg Zuid-Oost").QuerySelectorAll("button")[1].ClickAsync(new());
        page.WaitForAssertion(() => Assert.DoesNotContain("Thuiszorg Zuid", page.Markup), Wait);
        Assert.DoesNotContain(await api.FetchAllToegelatenOrganisaties(), o => o.Id == added.Id);
    }

    [Fact]
    public async Task CancellingAnEditEmptiesTheFormWithoutSubmittingIt()
    {
        var api = await SignInAsAdminAsync("admin", "ANT");
        var page = Render<OrganisatiesPage>();
        page.WaitForAssertion(() => Assert.Contains("Dienst Gezinszorg Noord", page.Markup), Wait);

        // Starts an edit, which switches the form to its edit label.
        await Row(page, "Dienst Gezinszorg Noord").QuerySelectorAll("button")[0].ClickAsync(new());
        Assert.Contains(AppResources.EditOrganisatieLabel, page.Markup);
        var cancel = page.Find("button.btn-outline-warning");
        // A button of type button does not submit the form it sits in, so cancelling sends
        // nothing.
        Assert.Equal("button", cancel.GetAttribute("type"));
        await cancel.ClickAsync(new());

        Assert.Contains(AppResources.NieuwOrganisatieToevoegenLabel, page.Markup);
        // An empty input may have no value attribute at all, so null counts as empty here.
        Assert.Equal("", page.Find("#naam").GetAttribute("value") ?? "");
    }

    [Fact]
    public async Task AnAddedHospitalKeepsItsIdSoEditingItChangesTheSameRow()
    {
        var api = await SignInAsAdminAsync("admin", "ANT");
        var page = Render<ZiekenhuisPage>();
        page.WaitForAssertion(() => Assert.Contains("AZ Stad", page.Markup), Wait);

        await SubmitAsync(page, "AZ Kust", "#Riziv", "71000789");
        page.WaitForAssertion(() => Assert.Contains("AZ Kust", page.Markup), Wait);
        var added = (await api.GetAllToegelatenZiekenHuizen()).Single(z => z.Naam == "AZ Kust");
        Assert.Matches(new Regex("^ANT-[0-9a-z]{10}$"), added.Id);

        // A hospital row's first button starts the edit.
        await Row(page, "AZ Kust").QuerySelector("button").ClickAsync(new());
        Assert.Contains(AppResources.EditZiekenhuisLabel, page.Markup);
        await SubmitAsync(page, "AZ Kust Oostende", "#Riziv", "71000789");

        page.WaitForAssertion(() => Assert.Single(page.FindAll("li.table"), li => li.TextContent.Contains("AZ Kust")), Wait);
        // The id from the add is kept: one row is shown, and the stored entry with that id carries
        // the new name.
        Assert.Equal("AZ Kust Oostende", Assert.Single(await api.GetAllToegelatenZiekenHuizen(), z => z.Id == added.Id).Naam);
    }

    [Theory]
    [InlineData("admin", "ANT", typeof(OrganisatiesPage), true)]
    [InlineData("admins", "ANT", typeof(OrganisatiesPage), false)]
    [InlineData("admins", "ANT", typeof(ZiekenhuisPage), true)]
    [InlineData("admins", "LIM", typeof(OrganisatiesPage), true)]
    public async Task OnlyTheRightRoleInTheChosenDivisionGetsTheFormAndTheEditButtons(string userId, string division, Type pageType, bool allowed)
    {
        await SignInAsAdminAsync(userId, division);

        var page = Context.Render(builder =>
        {
            builder.OpenComponent(0, pageType);
            builder.CloseComponent();
        });

        // Waits for the rows first, so the checks below do not run on a page that is still
        // loading.
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("li.table")), Wait);
        // One form only when allowed, and edit buttons on the rows only when allowed.
        Assert.Equal(allowed, page.FindAll("form").Count == 1);
        Assert.Equal(allowed, page.FindAll("li.table button").Any());
    }
}
