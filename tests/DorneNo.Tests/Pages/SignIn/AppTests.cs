using System.Reflection;
using Bunit;
using DorneNo.Model.Requests;
using DorneNo.Tests.Support;
using DorneNo.Web;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

public class AppTests : SignInPageTest
{
    public AppTests(StandInFixture standIn) : base(standIn)
    {
    }

    // Only listed tab names are logged; some paths log under another name.
    [Theory]
    [InlineData("dashboard", "PROFIEL_PATIENT")]
    [InlineData("selectpatient", "DASHBOARD_ARTS")]
    [InlineData("zorgdossier/wondzorg/main", "WONDZORG")]
    [InlineData("allergieen", "ALLERGIEEN")]
    public async Task NavigatingWithAPatientLogsTheTabAccessedUnderItsTabName(string path, string tab)
    {
        var api = await SignInAsync("doctor", "DOCTOR");
        AppState.SetCurrentPatient(await api.GetAlgemeneInfo("71010100157"));
        var admin = StandIn.Api(await StandIn.SignInAsync("admin", division: "ANT"));
        async Task<List<string>> Tabs() => (await admin.GetAuditLogsPatient(new(), "71010100157", new PaginatedRequest())).Payload.Select(a => a.Tab).ToList();
        var before = (await Tabs()).Count;
        Context.ComponentFactories.AddStub(type => type.IsDefined(typeof(RouteAttribute), false));
        Context.Render<App>();

        Navigation.NavigateTo("geengegevens");
        Navigation.NavigateTo(path);

        await Until(async () => (await Tabs()).Count > before);
        var tabs = await Tabs();
        Assert.Equal(before + 1, tabs.Count);
        Assert.Equal(tab, tabs[0]);
    }

    // Signed out, the backend refuses the log call; the refusal stays out of the app.
    [Fact]
    public async Task NavigatingGoesOnWhenTheTabAccessCannotBeLogged()
    {
        var failures = new List<object>();
        // The browser shows such a failure in its error bar; bUnit's dispatcher only raises this internal event.
        typeof(Dispatcher).GetEvent("UnhandledException", BindingFlags.Instance | BindingFlags.NonPublic).AddMethod
            .Invoke(Context.Renderer.Dispatcher, new object[] { (UnhandledExceptionEventHandler)((_, e) => failures.Add(e.ExceptionObject)) });
        AppState.SetCurrentPatient(new() { Insz = "71010100157" });
        Context.ComponentFactories.AddStub(type => type.IsDefined(typeof(RouteAttribute), false));
        Context.Render<App>();

        Navigation.NavigateTo("geengegevens");
        Navigation.NavigateTo("allergieen");
        // The sign-in's calls reach the backend after the refused one.
        await StandIn.SignInAsync("doctor");

        Assert.Empty(failures);
    }
}
