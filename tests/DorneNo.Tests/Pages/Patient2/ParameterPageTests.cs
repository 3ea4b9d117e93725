using Bunit;
using DorneNo.Tests.Pages.Patient;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages.ParameterPage;
using Xunit;

namespace DorneNo.Tests.Pages.Patient2;

public class ParameterPageTests : PatientPageTest
{
    public ParameterPageTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task ShowsAGraphOrATablePerTypeWithBloodPressureAsUpperAndLower()
    {
        await OpenAsync("patient", Jan);

        var page = Context.Render<ParameterPage>();

        page.WaitForAssertion(() => Assert.Contains("Matige pijn", page.Find("table").TextContent), Wait);
        Assert.Contains("Bovendruk/Onderdruk", page.Markup);
        await UntilGraph("Bovendruk", g => g["Bovendruk"].Contains(142) && g["Onderdruk"].Contains(88));
    }

    [Fact]
    public async Task TheSourceAndPeriodFiltersReloadTheValues()
    {
        await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        page.WaitForElement("#bron-EXTERN", Wait);

        page.Find("#bron-EXTERN").Change(false);
        await UntilGraph("Bovendruk", g => g["Bovendruk"].SequenceEqual(new double[] { 142 }));

        page.Find("#periode-LastWeek").Change(true);
        page.WaitForAssertion(() => Assert.Contains("Geen parameters", page.Markup), Wait);
    }

    [Fact]
    public async Task AddingBloodPressureSavesBothValuesAndShowsThemOnThePage()
    {
        await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        page.WaitForElement("#add #parameter", Wait).Change("1");

        page.WaitForElement("#bovendruk", Wait).Change("131");
        page.Find("#onderdruk").Change("77");
        page.Find("#tijdstip").Change(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
        await page.Find("#add form").SubmitAsync();

        await UntilGraph("Bovendruk", g => g["Bovendruk"].Contains(131) && g["Onderdruk"].Contains(77));
    }

    [Fact]
    public async Task AMeasurementDatedInTheFutureIsRefused()
    {
        var api = await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        page.WaitForElement("#add #parameter", Wait).Change("3");

        page.WaitForElement("#waarde", Wait).Change("81.5");
        page.Find("#tijdstip").Change(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        await page.Find("#add form").SubmitAsync();

        Assert.Contains("verleden", page.Find("#add .validation-message").TextContent);
        var stored = await api.GetParameters(Jan, null, null);
        Assert.DoesNotContain(stored.Parameters.SelectMany(r => r.Values), v => v.ParameterType.Id == "3" && v.Tijdstip > DateTime.Now);
    }

    [Fact]
    public async Task PrintingDownloadsThePdf()
    {
        await OpenAsync("patient", Jan);
        var download = Context.JSInterop.SetupModule("./_content/BlazorDownloadFile/downloadFile.js");
        var page = Context.Render<ParameterPage>();
        page.WaitForElement("#add #parameter", Wait);

        await page.Find("a[href='#print']").ParentElement.ClickAsync(new());

        await Until(() => download.Invocations["downloadFile"].Count == 1);
        var arguments = download.Invocations["downloadFile"].Single().Arguments;
        Assert.Equal(new object[] { $"parameters-{Jan}.pdf", "application/pdf" }, new[] { arguments[0], arguments[2] });
    }
}
