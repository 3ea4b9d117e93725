/*
 * Renders NavMenu and PageHeader against the AppState and Routing taken from the context's service
 * provider. ChoosePatientAsync sets up the shared state in a fixed order: a doctor signs in, a
 * patient is chosen, and Routing's menu is built from that patient's dossier parts for the DOCTOR
 * role. The tests then check the menu's links, the role-switch link, both logout paths and the
 * header's patient details. One test checks that disposed components drop their handlers from
 * AppState and Routing events, read by reflection from each event's backing field.
 */
using System.Reflection;
using Bunit;
using DorneNo.Model;
using DorneNo.Tests.Support;
using DorneNo.Web.AuthenticationFlow;
using DorneNo.Web.Common;
using DorneNo.Web.Shared;
using DorneNo.Web.wwwroot.Resources;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

public class NavMenuTests : SignInPageTest
{
    public NavMenuTests(StandInFixture standIn) : base(standIn)
    {
    }

    private Routing Routing => Context.Services.GetRequiredService<Routing>();

    private async Task ChoosePatientAsync(string ssin)
    {
        var api = await SignInAsync("doctor", "DOCTOR");
        AppState.SetCurrentPatient(await api.GetAlgemeneInfo(ssin));
        // The menu is filled here directly, since these tests render only NavMenu and PageHeader.
        Routing.CreateMenu(await api.GetDossieronderdelen(ssin, "DOCTOR"));
    }

    /// <summary>The handlers an event of the source still calls; null when none.</summary>
    private static object Handlers(object source, string eventName)
        => source.GetType().GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source);

    [Fact]
    public async Task TheMenuOfTheChosenPatientLeadsBackToTheListAndToHelpAndDisclaimer()
    {
        await ChoosePatientAsync("48031500236");

        var menu = Context.Render<NavMenu>();

        Assert.NotNull(menu.Find("a[href=medicatie_info]"));
        Assert.NotNull(menu.Find("li.goback a[href=selectpatient]"));
        Assert.NotNull(menu.Find("a[href='/help.html'][target=_blank]"));
        Assert.NotNull(menu.Find("a[href='/disclaimer.html'][target=_blank]"));
        // The go-back link must also clear the chosen patient, not only lead to selectpatient.
        await menu.Find("li.goback a").ClickAsync(new());
        Assert.Null(AppState.CurrentPatient);
    }

    [Theory]
    [InlineData("TRUSTEDPERSON,CARE_TEAM", "CARE_TEAM", true)]
    [InlineData("TRUSTEDPERSON,CARE_TEAM", null, false)]
    [InlineData("DOCTOR", "DOCTOR", false)]
    [InlineData("PARENT,PATIENT", "PARENT", false)]
    public void TheRoleSwitchLinkShowsOnlyForAChosenRoleAmongOthers(string possibleRoles, string role, bool canSwitch)
    {
        // The rows show the link for a chosen role between TRUSTEDPERSON and CARE_TEAM. It stays
        // hidden with no role chosen, with a single role, and for PARENT between PARENT and
        // PATIENT.
        AppState.SetCurrentUser(new UserConsumer { PossibleRoles = possibleRoles.Split(','), Role = role });

        var menu = Context.Render<NavMenu>();

        Assert.Equal(canSwitch, menu.Instance.CanSwitchRoles());
        // CanSwitchRoles and the rendered link must agree, so both are asserted against the same
        // expectation.
        Assert.Equal(canSwitch, menu.FindAll("a.switch-role[href=selectrole]").Count == 1);
    }

    [Fact]
    public async Task LogoutThroughTheClientEndsTheSessionAtTheServerAndForgetsTheTokens()
    {
        await ChoosePatientAsync("48031500236");
        // The client reads the discovery document from StandIn, and its Browser navigates through
        // bUnit's NavigationManager, so the logout's redirect becomes visible in Navigation.Uri.
        AppState.Client = new ServerDetourOidcClient(new()
        {
            Authority = StandIn.BaseUrl,
            DiscoveryDocument = StandIn.BaseUrl + "/.well-known/openid-configuration",
            PostLogoutRedirectUri = "http://localhost/login",
            Browser = new Browser(Navigation)
        }, Tokens);
        var menu = Context.Render<NavMenu>();

        await menu.Find("a.logout").ClickAsync(new());

        // The PostLogoutRedirectUri from the options appears percent-encoded in the endsession
        // query.
        Assert.Equal(StandIn.BaseUrl + "/connect/endsession?post_logout_redirect_uri=http%3A%2F%2Flocalhost%2Flogin", Navigation.Uri);
        Assert.Null(await Tokens.GetAsync("access_token"));
        Assert.Empty(Routing.MenuItems);
    }

    [Fact]
    public async Task LogoutWithoutAClientSignsOutLocally()
    {
        // With no client set on AppState, logout stays inside the app: it goes to /login and
        // clears the current user.
        await ChoosePatientAsync("48031500236");
        var menu = Context.Render<NavMenu>();

        await menu.Find("a.logout").ClickAsync(new());

        Assert.Equal("http://localhost/login", Navigation.Uri);
        Assert.Null(AppState.CurrentUser);
    }

    [Fact]
    public async Task ARemovedMenuAndHeaderStopListeningToTheAppState()
    {
        await ChoosePatientAsync("48031500236");
        Context.Render<NavMenu>();
        Context.Render<PageHeader>();

        // Each event's backing field must be null after disposal; a non-null field would mean a
        // disposed component still listens.
        await Context.DisposeComponentsAsync();

        Assert.Null(Handlers(AppState, "OnChange"));
        Assert.Null(Handlers(AppState, "ExtraMenuItemsRequested"));
        Assert.Null(Handlers(Routing, "OnChange"));
    }

    [Fact]
    public async Task TheHeaderShowsThePatientWithThePalliativeBadgeForADoctor()
    {
        await ChoosePatientAsync("48031500236");

        var header = Context.Render<PageHeader>();

        // The header shows the surname before the first name and the birth date as day/month/year.
        Assert.Equal("Claes Maria", header.Find(".patient-full-name").TextContent);
        Assert.Equal("15/03/1948", header.Find(".patient-birthday").TextContent);
        Assert.Equal(AppResources.PalliatiefLabel, header.Find(".palliatief").TextContent);
    }
}
