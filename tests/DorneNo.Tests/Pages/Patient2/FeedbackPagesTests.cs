/*
 * Tests the feedback list and the problem report form against the fixture's backend, after
 * OpenAsync signs in as the patient. The list test first sends twelve messages through the API and
 * then drives the InfiniteScroll component directly to load more. The form tests set
 * AppState.Divisions before rendering, because the division select is built from it.
 */
using Bunit;
using DorneNo.Model;
using DorneNo.Tests.Pages.Patient;
using DorneNo.Tests.Support;
using DorneNo.Web.Common;
using DorneNo.Web.Pages;
using DorneNo.Web.Pages.FeedbackPage;
using Sve.Blazor.InfiniteScroll.Components;
using Xunit;

namespace DorneNo.Tests.Pages.Patient2;

public class FeedbackPagesTests : PatientPageTest
{
    public FeedbackPagesTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task TheMessagesLoadMoreWhenTheEndOfTheListIsReached()
    {
        var api = await OpenAsync("patient", Jan);
        // Twelve is more than the ten the first load shows, so there is more to load.
        for (var i = 0; i < 12; i++)
        {
            await api.SendFeedback(Jan, new Feedback { FeedbackInhoud = "Bericht " + i, Tab = "Zorgen", Type = "FeedbackDTO" });
        }
        var page = Context.Render<MijnFeedbackPage>();
        page.WaitForAssertion(() => Assert.Equal(10, page.FindAll("li.feedback").Count), Wait);

        // OnTargetReached is what the component runs when the end of the list is reached; calling
        // it through InvokeAsync runs it on the renderer's dispatcher without any scrolling.
        await page.InvokeAsync(() => page.FindComponent<InfiniteScroll>().Instance.OnTargetReached());

        page.WaitForAssertion(() => Assert.True(page.FindAll("li.feedback").Count > 10), Wait);
    }

    [Fact]
    public async Task WithOneDivisionTheProblemReportGoesToIt()
    {
        await OpenAsync("patient", Jan);
        // FED does not count as a choice here: the select is disabled and still holds ANT after
        // the submit.
        AppState.Divisions = new() { new("ANT", "Antwerpen"), new("FED", "Federaal") };
        var page = Context.Render<MeldEenProbleem>();
        Assert.True(page.Find("#provincie").HasAttribute("disabled"));

        page.Find("#emailadres").Change("jan.peeters@example.org");
        page.Find("#_feedback").Change("De pagina laadt niet.");
        await page.Find("form").SubmitAsync();

        // A cleared email field shows that the report was sent; a missing value attribute counts
        // as empty.
        page.WaitForAssertion(() => Assert.Equal("", page.Find("#emailadres").GetAttribute("value") ?? ""), Wait);
        Assert.Equal("ANT", page.Find("#provincie").GetAttribute("value"));
    }

    [Fact]
    public async Task AnEmptyDivisionAndAnInvalidEmailAreRefused()
    {
        await OpenAsync("patient", Jan);
        // With two divisions besides FED, the select stays open and starts with no choice, so
        // submitting without choosing fails.
        AppState.Divisions = new() { new("ANT", "Antwerpen"), new("LIM", "Limburg"), new("FED", "Federaal") };
        var page = Context.Render<MeldEenProbleem>();

        page.Find("#emailadres").Change("geen-adres");
        page.Find("#_feedback").Change("De pagina laadt niet.");
        await page.Find("form").SubmitAsync();

        var messages = page.FindAll(".validation-message").Select(m => m.TextContent).ToList();
        // Both messages appear, the division's first, and the field keeps the invalid address, so
        // nothing was sent or reset.
        Assert.Equal(new[] { "Gelieve er één te kiezen.", "Geef een geldig e-mailadres op." }, messages);
        Assert.Equal("geen-adres", page.Find("#emailadres").GetAttribute("value"));
    }
}
