/*
 * Renders the Index page after a sign-in and checks where it sends the user. A patient is routed
 * to their own dashboard with the menu built. A doctor who arrives with fromtemptoken instead sees
 * a heading that names the reason the patient cannot be shown.
 */
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.Common;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Index = DorneNo.Web.Pages.Index;

namespace DorneNo.Tests.Pages.SignIn;

public class IndexTests : SignInPageTest
{
    public IndexTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task APatientGetsTheirOwnDossierWithItsMenuAndTheDashboard()
    {
        await SignInAsync("patient");

        Context.Render<Index>();

        // Index navigates asynchronously, so the URI is polled before the current patient and
        // Routing's menu items are checked.
        await Until(() => Navigation.Uri == "http://localhost/dashboard");
        Assert.Equal("71010100157", AppState.CurrentPatient.Insz);
        Assert.Contains(Context.Services.GetRequiredService<Routing>().MenuItems, m => m.Id == "medicatie_info");
    }

    [Theory]
    [InlineData("62070700470", nameof(AppResources.GeenInformedConsent))]
    [InlineData("80110900551", nameof(AppResources.ExplicieteUitsluiting))]
    [InlineData("55120300318", nameof(AppResources.GeenTherapeutischeRelatie))]
    public async Task APatientTheUserMayNotSeeShowsWhy(string ssin, string message)
    {
        await SignInAsync("doctor", "DOCTOR");
        // Each row sets the user's Ssin and expects the h3 to show the resource string named in
        // the row, which is looked up by name through ResourceManager.
        AppState.CurrentUser.Ssin = ssin;
        Navigation.NavigateTo("/?fromtemptoken=true");

        var page = Context.Render<Index>();

        page.WaitForAssertion(() => Assert.Equal(AppResources.ResourceManager.GetString(message), page.Find("h3").TextContent));
    }
}
