/*
 * Renders the medication schema, contact details and general information pages through Render,
 * which places each page beside a dialog host and a toast host, and checks their markup against
 * the fixture's backend data. Most tests first call OpenAsync, which signs in, sets the current
 * patient and fetches the dossier sections, so the pages find that AppState when they render. Some
 * tests change AppState flags or divisions before Render to steer which tabs and titles appear.
 * Two tests record the download module's JS calls, and one answers requests through Fake with a
 * Pipe so the test decides when a response body arrives.
 */
using System.IO.Pipelines;
using System.Net;
using System.Text;
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.Common;
using DorneNo.Web.Pages;
using DorneNo.Web.wwwroot.Resources;
using DorneNo.Model;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DorneNo.Tests.Pages.Patient;

/// <summary>The medication, contact and general information pages.</summary>
public class DossierInfoTests : PatientPageTest
{
    /// <summary>
    /// The JS module the download component imports; calling SetupModule with this path lets a test
    /// read the downloadFile invocations and their arguments.
    /// </summary>
    private const string PdfModule = "./_content/BlazorDownloadFile/downloadFile.js";

    public DossierInfoTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task TheSchemaShowsPerGroupAndItsButtonDownloadsThePdf()
    {
        var api = await OpenAsync("patient", Jan);
        // Set up before Render, so the module the page imports on the click is already planned and
        // its calls are recorded.
        var download = Context.JSInterop.SetupModule(PdfModule);
        var page = Render<MedicatieSchemaPage>();
        // The group title appearing means the schema has loaded, so the asserts that follow can
        // read the same markup without waiting.
        page.WaitForAssertion(() => Assert.Contains("Hart en bloedvaten", page.Markup), Wait);
        Assert.Contains("Bisoprolol 5 mg", page.Markup);
        // The grouping headers must come in this order: medication in management first, then
        // medication not in management.
        Assert.Equal(new[] { AppResources.MedicatieInBeheerLabel, AppResources.MedicatieNietInBeheerLabel }, page.FindAll(".grouping-header").Select(h => h.TextContent));
        // Index 1 is the second view container, so this item must sit in the second group.
        Assert.Contains("Dafalgan 1 g", page.FindAll(".view-container")[1].TextContent);

        await page.Find(".download-card button").ClickAsync(new());

        page.WaitForAssertion(() => Assert.Single(download.Invocations["downloadFile"]), Wait);
        var arguments = download.Invocations["downloadFile"][0].Arguments;
        // The expected name is built from the current date at assert time, formatted as ddMMyyyy.
        Assert.Equal($"medicatie-{Jan}_{DateTime.Now:ddMMyyyy}.pdf", arguments[0]);
        // The second argument must equal the bytes the API returns for the schema PDF, fetched
        // again here through the same signed-in api.
        Assert.Equal((await api.GetMedicatieSchemaPdf(Jan)).Data, arguments[1]);
    }

    [Fact]
    public async Task ACellOfAPatientWithoutSchemaPdfTellsTheFileIsNotFound()
    {
        // Signed in as the doctor for Maria; the test relies on that dossier having no schema PDF
        // in the fixture's data.
        await OpenAsync("doctor", Maria);
        var page = Render<MedicatieSchemaPage>();

        // Clicking a schema cell's button asks for the PDF, and the page then shows the not-found
        // text instead of starting a download.
        await page.WaitForElement(".grid-item button", Wait).ClickAsync(new());

        page.WaitForAssertion(() => Assert.Contains(AppResources.BestandNietGevonden, page.Markup), Wait);
    }

    [Fact]
    public async Task ScheduleCellsAreReadAndPlacedAsTheirMomentOfTheDay()
    {
        await OpenAsync("patient", Jan);
        var page = Render<MedicatieSchemaPage>();

        page.WaitForElement(".grid-item button", Wait);
        // Each cell button's aria-label names the schema, followed by the moment of the day the
        // cell was placed in.
        var labels = page.FindAll(".grid-item button").Select(b => b.GetAttribute("aria-label")).ToArray();
        var schema = AppResources.MedicatieSchemaLabel;
        // Two cells share the same morning moment, so both the order and the repeat are checked.
        Assert.Equal(new[]
        {
            $"{schema} {AppResources.VoorLabel} {AppResources.OchtendLabel}",
            $"{schema} {AppResources.VoorLabel} {AppResources.OchtendLabel}",
            $"{schema} {AppResources.VoorLabel} {AppResources.AvondLabel}",
            $"{schema} {AppResources.NachtLabel}"
        }, labels);
        // app.css puts a columnN cell in grid column N: the text column, then moments 1 to 10.
        Assert.Equal(new[] { "column2", "column2", "column8", "column11" },
            page.FindAll(".grid-item").Select(c => c.ClassList.Single(n => n.StartsWith("column"))));
    }

    [Fact]
    public async Task TheTabsShowDepartmentsContactPersonsAndExternalCarersPerDivision()
    {
        var api = await OpenAsync("patient", Jan);
        // The page titles each division's card from AppState.Divisions, so they are loaded from
        // the API first; without a matching entry a title stays empty, as a later test shows.
        AppState.Divisions = await api.GetDivisions();
        var page = Render<ContactGegevens>();

        // Titles are the h3 texts of the cards, one per division, in the order the page renders
        // them.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Thuisverpleging Antwerpen", "Limburg" }, Titles(page)), Wait);
        // The departments tab is the one selected when the page opens.
        Assert.True(page.Find("#radio-lorvirex").HasAttribute("checked"));

        // The label is clicked, as a user would; each tab loads its own data after the click,
        // hence the waits.
        await page.Find("label[for=radio-private]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Marc Peeters", page.Markup), Wait);
        await page.Find("label[for=radio-external]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Contains("Kine Hasselt", page.Markup), Wait);
    }

    [Fact]
    public async Task EachTabShowsOnlyWhenItsDossierSectionIsThere()
    {
        await OpenAsync("patient", Jan);
        // With the departments and external carers' sections turned off, only the contact persons'
        // tab is left, and it is the tab that loads.
        AppState.ContactGegevensLORVIREXZichtbaar = false;
        AppState.ExterneHulpVerlenersZichtbaar = false;
        var page = Render<ContactGegevens>();

        page.WaitForAssertion(() => Assert.Contains("Marc Peeters", page.Markup), Wait);
        Assert.Equal(new[] { "radio-private" }, page.FindAll("input[type=radio]").Select(r => r.Id));
        // A name from another tab must not appear, so the hidden tabs load nothing.
        Assert.DoesNotContain("Sara", page.Markup);
    }

    [Fact]
    public async Task ATabOfAnEarlierRoleIsLeftOutForARoleWithoutItsSection()
    {
        // The second sign-in replaces the first; the expected radios below lack the external
        // carers' tab, which only the earlier role has.
        await OpenAsync("multirole", Jan, "CARE_TEAM");
        await OpenAsync("multirole", Jan, "TRUSTEDPERSON");
        var page = Render<ContactGegevens>();

        // Asserted with no wait, so the radios must follow from AppState at the first render.
        Assert.Equal(new[] { "radio-lorvirex", "radio-private" }, page.FindAll("input[type=radio]").Select(r => r.Id));
    }

    [Fact]
    public async Task ADivisionMissingFromTheKnownDivisionsIsShownWithoutTitle()
    {
        await OpenAsync("patient", Jan);
        // Only ANT is known, so the second division's card has no entry to take its title from and
        // shows an empty h3.
        AppState.Divisions = new() { new FullDivisionName("ANT", "Antwerpen") };
        var page = Render<ContactGegevens>();

        page.WaitForAssertion(() => Assert.Equal(new[] { "Thuisverpleging Antwerpen", "" }, Titles(page)), Wait);
        // The untitled card still lists its contacts.
        Assert.Contains("Ilse Vos", page.Markup);
    }

    [Fact]
    public async Task ConfirmingTheAccessCheckboxGivesTheContactAccess()
    {
        var api = await OpenAsync("patient", Jan);
        AppState.Divisions = await api.GetDivisions();
        var page = Render<ContactGegevens>();
        // WaitForElement returns the label once the tab radios have rendered.
        await page.WaitForElement("label[for=radio-private]", Wait).ClickAsync(new());
        // The contact's list item is picked by its name text from the items of all cards.
        var marc = page.WaitForElements(".contactgegevens_card li.content", Wait).First(c => c.TextContent.Contains("Marc Peeters"));

        // Ticking the box does not grant access at once: it opens a confirmation dialog with the
        // contact's name, shown by the RadzenDialog that Render places.
        await marc.QuerySelector("input[type=checkbox]").ChangeAsync(new() { Value = true });
        page.WaitForAssertion(() => Assert.Contains(string.Format(AppResources.BevestigingVertrouwensPersoon, "Marc Peeters"), page.Markup), Wait);
        // Answering yes sends the grant.
        await page.FindAll("button").First(b => b.TextContent.Contains(AppResources.JaLabel)).ClickAsync(new());

        // The grant is checked on the backend itself, polling with Until until that contact has an
        // access right.
        await Until(async () => (await api.GetContactpersonen(Jan)).ContactsForMainDivision.Contacten.Single(c => c.FullName == "Marc Peeters").Toegangsrecht != null);
        // The page reloads the contact persons' tab it shows; there the right just given can be taken back.
        page.WaitForAssertion(() =>
        {
            var box = page.FindAll(".contactgegevens_card li.content").First(c => c.TextContent.Contains("Marc Peeters")).QuerySelector("input[type=checkbox]");
            Assert.True(box.HasAttribute("checked") && !box.HasAttribute("disabled"));
        }, Wait);
        // The departments tab content is absent, so the reload stayed on the contact persons' tab.
        Assert.DoesNotContain("Smets", page.Markup);
    }

    [Fact]
    public async Task ATabClickedWhileAnotherTabStillLoadsShowsOnlyItsOwnCards()
    {
        // The Pipe holds back the contact persons' answer body until the test writes it, so that
        // request stays in flight while the tab is switched.
        var persons = new Pipe();
        // Every other request, the departments one included, is answered at once with one
        // department card.
        Fake(request => request.RequestUri.AbsolutePath.EndsWith("/contactpersonen")
            ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(persons.Reader.AsStream()) }
            : FakeApiHandler.Json("{\"DepartmentForMainDivision\":{\"Division\":\"ANT\",\"DepartementContacts\":[{\"Naam\":\"Smets\",\"Departement\":{\"Naam\":\"Antwerpen\"}}]}}"));
        // Fake sets only the user and the patient; both tab flags are set here so both tabs exist.
        AppState.ContactGegevensLORVIREXZichtbaar = AppState.ContactpersonenZichtbaar = true;
        AppState.Divisions = new() { new FullDivisionName("ANT", "Antwerpen") };
        var page = Render<ContactGegevens>();
        page.WaitForAssertion(() => Assert.Contains("Smets", page.Markup), Wait);

        // Not awaited: this click's handler waits on the held body, and the next click happens in
        // the meantime.
        var contactPersons = page.Find("label[for=radio-private]").ClickAsync(new());
        await page.Find("label[for=radio-lorvirex]").ClickAsync(new());
        // The body is released only after switching back, so the late answer arrives while the
        // departments tab is shown.
        await persons.Writer.WriteAsync(Encoding.UTF8.GetBytes("{\"ContactsForMainDivision\":{\"Division\":\"ANT\",\"Contacten\":[{\"FullName\":\"Marc Peeters\"}]}}"));
        await persons.Writer.CompleteAsync();
        // Awaiting the first click lets its handler finish with the late answer before the
        // asserts.
        await contactPersons;

        // The late answer must not replace the cards of the tab now selected.
        Assert.Contains("Smets", page.Markup);
        Assert.DoesNotContain("Marc Peeters", page.Markup);
    }

    [Fact]
    public async Task TheGeneralInformationShowsThePersonAddressesAndCozoLink()
    {
        // The link's URL comes from the CozoUrl setting; it is set before rendering so the href
        // can be compared.
        Context.Services.GetRequiredService<WebAssemblyHostConfiguration>()["CozoUrl"] = "/cozo.html";
        await OpenAsync("patient", Jan);
        var page = Render<AlgemeneInformatie>();

        page.WaitForAssertion(() => Assert.Contains("Lindelaan", page.Markup), Wait);
        Assert.Contains("71.01.01-001-57", page.Markup);
        // Two elements carry the verzorgingsadres id and one carries the domicilieadres id.
        Assert.Equal(2, page.FindAll("#verzorgingsadres").Count);
        Assert.Single(page.FindAll("#domicilieadres"));
        // The link is found through its image's src, and then its parent anchor's href is read.
        Assert.Equal("/cozo.html", page.Find("img[src='Assets/cozo.png']").ParentElement.GetAttribute("href"));
    }

    /// <summary>
    /// Reads the card titles in markup order; an untitled card gives an empty string, which the
    /// missing-division test expects.
    /// </summary>
    private static string[] Titles(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> page)
        => page.FindAll(".contactgegevens_card h3").Select(h => h.TextContent).ToArray();
}
