/*
 * Tests the observation page: which observations a patient sees per filter, and how a doctor's
 * reaction with an attachment is sent or refused. The constructor copies the attachment size
 * limits from the web app's appsettings.json into the test host's configuration, so the page
 * checks files against the app's own limits. The reaction tests go through
 * ReactOnFirstObservationAsync, which fills the reaction form of the first card, and then read the
 * feedback messages back from the backend.
 */
using Bunit;
using DorneNo.Model.Api;
using DorneNo.Model.Requests;
using DorneNo.Tests.Pages.Patient;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages;
using DorneNo.Web.Shared.ReageerKnop;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DorneNo.Tests.Pages.Patient2;

public class ObservatiePageTests : PatientPageTest
{
    public ObservatiePageTests(StandInFixture standIn) : base(standIn)
    {
        // The attachment limits as the app is configured.
        var settings = new ConfigurationBuilder()
            .AddJsonFile(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../DorneNo.Web/wwwroot/appsettings.json"))).Build();
        // Only the two size keys are copied; the page reads them from this host configuration.
        var configuration = Context.Services.GetRequiredService<WebAssemblyHostConfiguration>();
        configuration["MaxFileSize"] = settings["MaxFileSize"];
        configuration["MaxFileSizeBuffer"] = settings["MaxFileSizeBuffer"];
    }

    [Fact]
    public async Task APatientSeesOnlyTheVisibleObservationsOfThePeriod()
    {
        await OpenAsync("patient", Jan);

        var page = Context.Render<ObservatiePage>();
        page.WaitForAssertion(() => Assert.Contains("Decubitus hiel", page.Markup), Wait);
        // The default filter leaves this observation out.
        Assert.DoesNotContain("Goede eetlust", page.Markup);

        // Changing to the all filter widens what is shown, but an observation hidden from the
        // patient must stay hidden.
        page.Find("#filter-alle").Change("");
        page.WaitForAssertion(() => Assert.Contains("Goede eetlust", page.Markup), Wait);
        Assert.DoesNotContain("Verwardheid", page.Markup);
    }

    [Fact]
    public async Task AReactionIsSentWithItsAttachment()
    {
        var api = await OpenAsync("doctor", Jan);
        // A 1000-byte file, small enough to be accepted.
        var page = await ReactOnFirstObservationAsync(new byte[1000]);

        await page.Find("#reageeronitem form").SubmitAsync();

        // The message is stored after the submit returns, so this polls every 50 ms, up to 100
        // times, until the attachment line appears.
        for (var i = 0; i < 100 && !(await Messages(api)).Any(m => m.Contains("Bijlage: verband.pdf")); i++)
        {
            await Task.Delay(50);
        }
        Assert.Contains(await Messages(api), m => m.Contains("Verband nagekeken") && m.Contains("Bijlage: verband.pdf"));
    }

    [Fact]
    public async Task TooLargeAnAttachmentIsRefused()
    {
        var api = await OpenAsync("doctor", Jan);
        // The count before the reaction, so the test can show that nothing new was stored.
        var before = (await Messages(api)).Count;
        // A file of 3 MiB, which the test expects the configured limits to refuse.
        var page = await ReactOnFirstObservationAsync(new byte[3 * 1024 * 1024]);

        await page.Find("#reageeronitem form").SubmitAsync();

        page.WaitForAssertion(() => Assert.Contains("te groot", page.Find("#reageeronitem .validation-message").TextContent), Wait);
        // An unchanged count means the refused reaction was not sent.
        Assert.Equal(before, (await Messages(api)).Count);
    }

    private async Task<IRenderedComponent<ObservatiePage>> ReactOnFirstObservationAsync(byte[] attachment)
    {
        var page = Context.Render<ObservatiePage>();
        // The first card's reaction button opens the form inside #reageeronitem.
        await page.WaitForElement(".feedback-on-card", Wait).ClickAsync(new());
        page.Find("#reageeronitem #emailadres").Change("dokter@example.org");
        page.Find("#reageeronitem #feedback").Change("Verband nagekeken");
        // Several ReageerKnop instances render; the one with a non-empty EntityId belongs to the
        // opened card, and its InputFile gets the file.
        page.FindComponents<ReageerKnop>().Single(k => k.Instance.EntityId != "").FindComponent<InputFile>()
            .UploadFiles(InputFileContent.CreateFromBinary(attachment, "verband.pdf"));
        return page;
    }

    /// <summary>
    /// The parsed text of each of the patient's feedback messages, fetched with a default
    /// PaginatedRequest.
    /// </summary>
    private static async Task<List<string>> Messages(IDorneNoApi api)
        => (await api.GetFeedbackMessages(Jan, new PaginatedRequest())).Payload.Select(m => m.ParsedMessage).ToList();
}
