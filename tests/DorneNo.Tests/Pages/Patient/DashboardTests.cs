/*
 * Renders the patient dashboard for a signed-in patient or doctor, or against a faked dossier, and
 * checks its cards, the contacts anchor, the floating feedback form and the mobile app offer. The
 * offer needs the browser's answer, which reaches the BrowserDetect component through a bUnit JS
 * module setup; reflection builds that setup because the component's Agent record is private.
 * EachCardListsTheFiveNewestItemsAtMost replaces the whole API with one JSON dossier, so the
 * trimming and ordering are seen on known data.
 */
using System.Reflection;
using System.Text.Json;
using Bunit;
using DorneNo.Model.Requests;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using PSC.Blazor.Components.BrowserDetect;
using Xunit;

namespace DorneNo.Tests.Pages.Patient;

public class DashboardTests : PatientPageTest
{
    public DashboardTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task TheCardsShowTheDossierAndThePartnerCardOpensTheDepartmentContacts()
    {
        await OpenAsync("patient", Jan);
        var page = Render<DashboardPatient>();

        // Penicilline appearing shows the dossier has loaded before the other texts are checked.
        page.WaitForAssertion(() => Assert.Contains("Penicilline", page.Markup), Wait);
        foreach (var text in new[] { "Wondzorg", "Decubitus hiel", "MRSA", "Ontslag uit het ziekenhuis", "Karin Peeters", "Thuisverpleging Antwerpen" })
        {
            Assert.Contains(text, page.Markup);
        }
        // This text is in the dossier but must not reach any card.
        Assert.DoesNotContain("Verwardheid", page.Markup);

        await page.Find("a[href='#contactgegevens-lorvirex']").ClickAsync(new());
        // The anchor click scrolls through JS, passing the target id without its "#".
        Assert.Equal("contactgegevens-lorvirex", Context.JSInterop.VerifyInvoke("anchorLink.scrollIntoView").Arguments[0]);
        page.WaitForAssertion(() => Assert.Contains("Smets", page.Find("#contactgegevens-lorvirex").TextContent), Wait);
    }

    [Fact]
    public async Task TheFloatingButtonSendsFeedbackOnThePage()
    {
        var api = await OpenAsync("doctor", Jan);
        var page = Render<DashboardPatient>();

        // WaitForElement, since the floating button only appears once the page has loaded.
        await page.WaitForElement(".fab a[href='#fab-feedback']", Wait).ClickAsync(new());
        Context.JSInterop.VerifyInvoke("closeFAB");
        page.Find("#fab-feedback #emailadres").Change("dokter@example.org");
        page.Find("#fab-feedback #feedback").Change("Graag een update");
        await page.Find("#fab-feedback form").SubmitAsync();

        // Until polls the API, as the message is stored asynchronously; it holds the page's title
        // and the text typed.
        await Until(async () => (await api.GetFeedbackMessages(Jan, new PaginatedRequest())).Payload
            .Any(m => m.ParsedMessage.Contains(AppResources.HomepageTitle) && m.ParsedMessage.Contains("Graag een update")));
    }

    // The browser may tell its device before or after the dossier has loaded.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task APhoneIsOfferedTheMobileApp(bool knownAfterTheDossier)
    {
        // The offer also needs this setting on.
        Context.Services.GetRequiredService<WebAssemblyHostConfiguration>()["Partner:HasMobileApp"] = "true";
        // The record is private, so it is reached by name through reflection.
        var agent = typeof(BrowserDetect).GetNestedType("Agent", BindingFlags.NonPublic);
        var module = Context.JSInterop.SetupModule("./_content/PSC.Blazor.Components.BrowserDetect/browserDetect.js");
        // Calls Setup<TResult>(interop, identifier, args) with TResult as Agent, since that type
        // cannot be named here; the handler returned lets the answer be set later.
        var handler = typeof(BunitJSInteropSetupExtensions).GetMethod("Setup", 1, new[] { typeof(BunitJSInterop), typeof(string), typeof(object[]) })
            .MakeGenericMethod(agent).Invoke(null, new object[] { module, "browserInfo", Array.Empty<object>() });
        // An Android user agent with zero touch points, which FromUserAgent turns into IsAndroid
        // true and IsIPadPro false.
        void Tell() => handler.GetType().GetMethod("SetResult").Invoke(handler, new[] { Activator.CreateInstance(agent, "Mozilla/5.0 (Linux; Android 14)", 0) });
        if (!knownAfterTheDossier)
        {
            // Answered before the dossier is requested.
            Tell();
        }
        await OpenAsync("patient", Jan);
        var page = Render<DashboardPatient>();
        if (knownAfterTheDossier)
        {
            // Rendered again once the dossier is in, the page still waits for the browser.
            await Until(() => page.FindComponent<DashboardPatient>().RenderCount > 1);
            Tell();
        }

        // The offer appears in both orders, and pressing yes launches the Android app.
        page.WaitForAssertion(() => Assert.Contains(AppResources.AppBeschikbaar, page.Markup), Wait);
        await page.FindAll("button").First(b => b.TextContent.Contains(AppResources.JaLabel)).ClickAsync(new());

        Context.JSInterop.VerifyInvoke("appInterop.launchAppOnAndroidDevice");
        // The flag records that the offer has been shown.
        Assert.True(AppState.MobileAppBoodschapGetoond);
    }

    [Fact]
    public void EachCardListsTheFiveNewestItemsAtMost()
    {
        // Seven days of one month in shuffled order; the five newest by day are 7, 6, 5, 4 and 3.
        var dates = new[] { 3, 7, 1, 6, 2, 5, 4 }.Select(d => new DateTime(2025, 5, d)).ToArray();
        // Only the dossier request gets data; every other request gets an empty JSON object.
        Fake(request => FakeApiHandler.Json(request.RequestUri.AbsolutePath.EndsWith("/dossier")
            ? JsonSerializer.Serialize(new
            {
                DossierForMainDivision = new
                {
                    VoorgeschrevenZorgen = dates.Select(d => new { DatumBegin = d, ZorgType = "Zorg" }),
                    Observaties = dates.Select(d => new { Datum = d, Omschrijving = "Obs" + d.Day, CreationDate = d }),
                    Allergieen = dates.Select(d => new { Titel = "Allergie", CreationDate = d })
                }
            })
            : "{}"));

        var page = Render<DashboardPatient>();

        page.WaitForAssertion(() => Assert.Contains("Obs7", page.Markup), Wait);
        var cards = page.FindAll(".dashboard-card ul").Select(ul => ul.Children.Length).ToArray();
        // Each of the first three cards lists five of its seven items.
        Assert.Equal(new[] { 5, 5, 5 }, cards.Take(3));
        var observations = page.FindAll(".dashboard-card ul")[1].Children.Select(li => li.QuerySelector("span").TextContent);
        // The second card lists observations newest first.
        Assert.Equal(new[] { "Obs7", "Obs6", "Obs5", "Obs4", "Obs3" }, observations);
    }
}
