/*
 * Drives the DoctorLogin page inside a render fragment that also hosts the Radzen dialog and the
 * Blazored toast container, so any dialog or toast the page opens shows up in the same markup.
 * Most tests sign in through the base class first and then act on the rendered page: they search
 * by insz, pick a patient card, break the glass, or drop the stored token. Two tests instead
 * replace the HTTP layer with AnswerWith before rendering. One forces a failed user fetch, and the
 * other holds back the patient list until a search has already answered.
 */
using System.IO.Pipelines;
using System.Net;
using System.Text;
using System.Text.Json;
using Blazored.Toast;
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages.LoginPage;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.AspNetCore.Components;
using Radzen.Blazor;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

public class DoctorLoginTests : SignInPageTest
{
    public DoctorLoginTests(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>
    /// The dialog and toast hosts are rendered next to the page so a dialog or toast opened by
    /// DoctorLogin has somewhere to appear; the sequence numbers 0 to 2 only order the three
    /// siblings.
    /// </summary>
    private IRenderedComponent<IComponent> RenderWithDialogs() => Context.Render(builder =>
    {
        builder.OpenComponent<RadzenDialog>(0);
        builder.CloseComponent();
        builder.OpenComponent<BlazoredToasts>(1);
        builder.CloseComponent();
        builder.OpenComponent<DoctorLogin>(2);
        builder.CloseComponent();
    });

    /// <summary>
    /// Reads the first names in markup order; tests compare these arrays to tell a narrowed list
    /// from the full one.
    /// </summary>
    private static string[] Names(IRenderedComponent<IComponent> page) => page.FindAll(".voornaam").Select(p => p.TextContent).ToArray();

    [Fact]
    public async Task TheInszSearchNarrowsTheListTillAnEmptySearch()
    {
        await SignInAsync("doctor", "DOCTOR");
        var page = RenderWithDialogs();
        page.WaitForElement(".voornaam");
        // The unfiltered list is kept so the last step can check that an empty search brings back
        // exactly this list.
        var all = Names(page);

        // A filled-in insz followed by submit must narrow the list to the single matching patient.
        await page.Find("#insz").ChangeAsync(new ChangeEventArgs { Value = "48031500236" });
        await page.Find("input[type=submit]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(new[] { "Maria" }, Names(page)));

        // An empty insz is not a search that matches nothing: after submit the full list captured
        // earlier must return.
        await page.Find("#insz").ChangeAsync(new ChangeEventArgs { Value = "" });
        await page.Find("input[type=submit]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(all, Names(page)));
    }

    [Fact]
    public async Task ChoosingARelatedPatientOpensTheDashboardWithItsMenu()
    {
        await SignInAsync("doctor", "DOCTOR");
        var page = RenderWithDialogs();

        // The card is picked by its surname text; for this related patient no dialog stands
        // between the click and the dashboard.
        await page.WaitForElements(".wgkcard").First(c => c.TextContent.Contains("Peeters")).ClickAsync(new());

        // Navigation follows asynchronous work, so Until polls the URI up to 100 times, 50 ms
        // apart, before failing.
        await Until(() => Navigation.Uri == "http://localhost/dashboard");
        Assert.Equal("71010100157", AppState.CurrentPatient.Insz);
    }

    [Fact]
    public async Task AnUnrelatedPatientOpensAfterBreakingTheGlassWithAReasonOfTenToAHundredCharacters()
    {
        // In the TRUSTEDPERSON role this user has no therapeutic relation with the chosen patient,
        // so the authorisation dialog and its break-the-glass button appear.
        await SignInAsync("multirole", "TRUSTEDPERSON");
        var page = RenderWithDialogs();
        await page.WaitForElements(".wgkcard").First(c => c.TextContent.Contains("Wouters")).ClickAsync(new());

        page.WaitForAssertion(() => Assert.Contains(AppResources.GeenTherapeutischeRelatie, page.Markup));
        await page.FindAll("button").Single(b => b.TextContent.Contains(AppResources.BreakTheGlassLabel)).ClickAsync(new());
        var reason = page.WaitForElement("#breaktheglassreason");
        // The reason "te kort" has 7 characters, below the minimum of ten, so submitting must show
        // the invalid-reason message.
        await reason.ChangeAsync(new ChangeEventArgs { Value = "te kort" });
        await page.Find("form").SubmitAsync();
        Assert.Contains(AppResources.OngeldigeReden, page.Markup);

        // This reason has 21 characters, inside the range of ten to a hundred, so submitting opens
        // the patient's dashboard.
        await page.Find("#breaktheglassreason").ChangeAsync(new ChangeEventArgs { Value = "Dringende zorg na val" });
        await page.Find("form").SubmitAsync();

        await Until(() => Navigation.Uri == "http://localhost/dashboard");
        Assert.Equal("55120300318", AppState.CurrentPatient.Insz);
    }

    [Fact]
    public async Task WithoutAPatientTheAuthorisationDialogOffersNoBreakTheGlass()
    {
        await SignInAsync("doctor", "DOCTOR");
        // Only the stored access token is cleared; AppState still holds the signed-in doctor, so
        // the page renders with a user but without a token.
        await Tokens.SetAsync("access_token", null);

        var page = RenderWithDialogs();

        page.WaitForAssertion(() => Assert.Contains(AppResources.GeenTherapeutischeRelatie, page.Markup));
        Assert.DoesNotContain(page.FindAll("button"), b => b.TextContent.Contains(AppResources.BreakTheGlassLabel));
    }

    [Fact]
    public void AFailedUserFetchEndsTheLoadingWithAnErrorToast()
    {
        // Every request is answered with 404, the user fetch included; AnswerWith must run before
        // rendering because it only affects HTTP clients built after it.
        AnswerWith(_ => new HttpResponseMessage(HttpStatusCode.NotFound));
        // No sign-in happens here, so AppState is given a DOCTOR user directly.
        AppState.SetCurrentUser(new() { Role = "DOCTOR" });

        var page = RenderWithDialogs();

        // Both texts must show: the error toast and the no-results label, which means the failure
        // ended the loading state.
        page.WaitForAssertion(() =>
        {
            Assert.Contains(AppResources.ErGingIetsMisOphalenDataError, page.Markup);
            Assert.Contains(AppResources.GeenZoekResultatenLabel, page.Markup);
        });
    }

    [Fact]
    public async Task APageStillLoadingIsNotAddedToTheSearchResults()
    {
        // The pipe holds back the body of the /patients answer: its headers arrive, but reading
        // the content waits until the test writes to the pipe and completes it.
        var held = new Pipe();
        var fake = AnswerWith(request => request.RequestUri.AbsolutePath switch
        {
            "/patients" => new HttpResponseMessage { Content = new StreamContent(held.Reader.AsStream()) },
            "/patients/search" => FakeApiHandler.Json(JsonSerializer.Serialize(new[] { new { Insz = "48031500236", Voornaam = "Maria" } })),
            _ => FakeApiHandler.Json("{}")
        });
        AppState.SetCurrentUser(new() { Role = "DOCTOR" });
        var page = RenderWithDialogs();
        // Waits until the list request has been sent, so the search below runs while that list
        // load is still unfinished.
        await Until(() => fake.Sent.Any(s => s.Uri.AbsolutePath == "/patients"));

        await page.Find("#insz").ChangeAsync(new ChangeEventArgs { Value = "48031500236" });
        await page.Find("input[type=submit]").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Equal(new[] { "Maria" }, Names(page)));
        var login = page.FindComponent<DoctorLogin>();
        // Renders are counted before the held answer is released, so the wait below can tell when
        // the late answer has been handled.
        var renders = login.RenderCount;
        // The late page carries a different patient; if it were added to the results, that name
        // would appear next to the search result.
        await held.Writer.WriteAsync(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { HasMore = false, Payload = new[] { new { Insz = "71010100157", Voornaam = "Jan" } } })));
        await held.Writer.CompleteAsync();

        await Until(() => login.RenderCount > renders);
        Assert.Equal(new[] { "Maria" }, Names(page));
    }
}
