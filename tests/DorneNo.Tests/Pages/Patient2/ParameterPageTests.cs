/*
 * Tests the parameter page's graphs, table, filters, new measurements and PDF print. Tests that
 * start with OpenAsync use the fixture's backend and wait on the drawn graphs with UntilGraph,
 * which reads the series passed to the plotGraph JS calls. The other tests answer every request
 * through Fake with JSON made by Answer, and two held Pipe bodies let one test decide the order in
 * which two filter reloads complete.
 */
using System.IO.Pipelines;
using System.Text.Json;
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

        // The pain value shows up in a table rather than in a graph.
        page.WaitForAssertion(() => Assert.Contains("Matige pijn", page.Find("table").TextContent), Wait);
        // Blood pressure is a single type, shown under a combined upper and lower label.
        Assert.Contains("Bovendruk/Onderdruk", page.Markup);
        // Both series are drawn in one graph, found by the upper series' key.
        await UntilGraph("Bovendruk", g => g["Bovendruk"].Contains(142) && g["Onderdruk"].Contains(88));
    }

    [Fact]
    public async Task TheSourceAndPeriodFiltersReloadTheValues()
    {
        await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        page.WaitForElement("#bron-EXTERN", Wait);

        // Unticking the external source leaves a single measurement, so the upper series holds
        // only 142.
        page.Find("#bron-EXTERN").Change(false);
        await UntilGraph("Bovendruk", g => g["Bovendruk"].SequenceEqual(new double[] { 142 }));

        // The last week has no values, so the page shows its empty text.
        page.Find("#periode-LastWeek").Change(true);
        page.WaitForAssertion(() => Assert.Contains("Geen parameters", page.Markup), Wait);
    }

    [Fact]
    public void ATypeWithoutValuesLeavesTheOtherTypesShown()
    {
        // Type 3 has no values and no title; the page must still show type 5.
        Fake(_ => Answer(("3", null), ("5", "Gewicht")));

        var page = Context.Render<ParameterPage>();

        page.WaitForAssertion(() => Assert.Contains("Gewicht", page.Markup), Wait);
    }

    [Fact]
    public async Task AFilterChangedTwiceBeforeTheFirstAnswerShowsOnlyTheLastResult()
    {
        var (first, second) = (new Pipe(), new Pipe());
        // The answers are served in request order: the first load, then the two filter reloads,
        // whose bodies stay held until released.
        var answers = new Queue<HttpResponseMessage>(new[] { Answer(("5", "Gewicht")), Held(first), Held(second) });
        Fake(_ => answers.Dequeue());
        var page = Context.Render<ParameterPage>();
        page.WaitForAssertion(() => Assert.Contains("Gewicht", page.Markup), Wait);

        // Found and changed in one go, so no render from the first load renews the radios in between.
        await page.InvokeAsync(() =>
        {
            page.Find("#periode-All").Change(true);
            page.Find("#periode-LastWeek").Change(true);
        });
        // The first answer is handled (and rendered) before the last one arrives.
        var renders = page.RenderCount;
        // The stale reload carries a different type, so if it won, Temperatuur would show instead.
        await Release(first, Answer(("7", "Temperatuur")));
        page.WaitForState(() => page.RenderCount > renders, Wait);
        await Release(second, Answer(("5", "Gewicht"), ("6", "Pols")));

        // Only the last filter's two types may be shown, in this order.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Gewicht", "Pols" }, page.FindAll("article h4").Select(h => h.TextContent)), Wait);
    }

    /// <summary>An answer whose body arrives when it is released.</summary>
    private static HttpResponseMessage Held(Pipe body) => new() { Content = new StreamContent(body.Reader.AsStream()) };

    /// <summary>
    /// Writes the whole body of a prepared answer into the pipe and completes it, so the held
    /// response's stream ends and the page can read it.
    /// </summary>
    private static async Task Release(Pipe body, HttpResponseMessage answer)
    {
        await body.Writer.WriteAsync(await answer.Content.ReadAsByteArrayAsync());
        await body.Writer.CompleteAsync();
    }

    /// <summary>The backend's parameters: per type id one value of the titled type, or no values without a title.</summary>
    private static HttpResponseMessage Answer(params (string Type, string Title)[] types) => FakeApiHandler.Json(JsonSerializer.Serialize(new
    {
        Parameters = types.Select(t => new { ParameterTypeId = t.Type, Values = t.Title == null ? new object[0] : new object[] { new { Waarde = 1, ParameterType = new { Omschrijving = t.Title } } } })
    }));

    [Fact]
    public async Task AddingBloodPressureSavesBothValuesAndShowsThemOnThePage()
    {
        await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        // Choosing the type with value 1 brings up separate upper and lower pressure fields.
        page.WaitForElement("#add #parameter", Wait).Change("1");

        page.WaitForElement("#bovendruk", Wait).Change("131");
        page.Find("#onderdruk").Change("77");
        // Yesterday, in the date input's format, so the measurement lies in the past.
        page.Find("#tijdstip").Change(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
        await page.Find("#add form").SubmitAsync();

        // After saving, the new values appear in the redrawn graph.
        await UntilGraph("Bovendruk", g => g["Bovendruk"].Contains(131) && g["Onderdruk"].Contains(77));
    }

    [Fact]
    public async Task AMeasurementDatedInTheFutureIsRefused()
    {
        var api = await OpenAsync("patient", Jan);
        var page = Context.Render<ParameterPage>();
        // Choosing the type with value 3 brings up a single value field.
        page.WaitForElement("#add #parameter", Wait).Change("3");

        page.WaitForElement("#waarde", Wait).Change("81.5");
        // Tomorrow, which the form refuses because it is not in the past.
        page.Find("#tijdstip").Change(DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        await page.Find("#add form").SubmitAsync();

        Assert.Contains("verleden", page.Find("#add .validation-message").TextContent);
        // All stored parameters, with no filters; none of type 3 may lie in the future.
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

        // The click goes to the element that holds the print link.
        await page.Find("a[href='#print']").ParentElement.ClickAsync(new());

        // Until polls, because the PDF is fetched before the download call is made.
        await Until(() => download.Invocations["downloadFile"].Count == 1);
        var arguments = download.Invocations["downloadFile"].Single().Arguments;
        // Arguments 0 and 2 are the file name and the content type; the bytes in argument 1 are
        // not checked.
        Assert.Equal(new object[] { $"parameters-{Jan}.pdf", "application/pdf" }, new[] { arguments[0], arguments[2] });
    }
}
