/*
 * Exercises the sign-in paths of StartPage: the login button through the server detour, a
 * temptoken link, and a code or temp token answered by a fake backend. Each test checks the URI
 * that StartPage ends on. It also checks the role the user was exchanged to, read either from the
 * backend with the stored token or from the requests the fake recorded.
 */
using System.Text.Json;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages.LoginPage;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

public class StartPageTests : SignInPageTest
{
    public StartPageTests(StandInFixture standIn) : base(standIn)
    {
    }

    // One role exchanges at once (to it); several roles wait for the choice; an administrator keeps no role.
    [Theory]
    [InlineData("patient", "", "http://localhost/", "PATIENT")]
    [InlineData("doctor", "", "http://localhost/selectpatient", "DOCTOR")]
    [InlineData("multirole", "", "http://localhost/selectrole", null)]
    [InlineData("admin", "?role=admin", "http://localhost/beheer/divisie", null)]
    public async Task TheLoginButtonSignsInThroughTheServerDetourAndGoesOnPerUser(string userId, string query, string expected, string exchangedRole)
    {
        // The helper follows the button, the sign-in page's link and the return to /login, and
        // gives back the first URI outside /login.
        Assert.Equal(expected, await SignInThroughStartPageAsync(userId, query));

        var user = await StandIn.Api(await Tokens.GetAsync("access_token")).GetAuthentication();
        Assert.Equal(exchangedRole, user.Role);
        // Only the admin row fills CurrentAdminUser.
        Assert.Equal(userId == "admin", AppState.CurrentAdminUser != null);
    }

    [Fact]
    public async Task AUserTheBackendDoesNotKnowGoesToGeenGegevens()
    {
        Assert.Equal("http://localhost/geengegevens", await SignInThroughStartPageAsync("unknown"));
        Assert.Null(AppState.CurrentUser);
    }

    [Fact]
    public async Task ATempTokenOfADoctorOpensTheFirstOfTheDoctorsPatients()
    {
        var token = await StandIn.SignInAsync("doctor");
        Navigation.NavigateTo($"/login?temptoken={token}&role=DOCTOR");

        Context.Render<StartPage>();

        // With a temptoken, StartPage ends on the root with fromtemptoken=true; the user keeps the
        // DOCTOR role.
        await Until(() => Navigation.Uri.EndsWith("/?fromtemptoken=true"));
        Assert.Equal("71010100157", AppState.CurrentUser.Ssin);
        Assert.Equal("DOCTOR", AppState.CurrentUser.Role);
    }

    // A user with several roles whom the backend gives one exchanges to it; a temp token of a user given none, to none.
    [Theory]
    [InlineData("/login?code=code", "CARE_TEAM", "?role=CARE_TEAM")]
    [InlineData("/login?temptoken=token", null, "")]
    public async Task TheSignInExchangesToTheRoleTheBackendGivesTheUser(string url, string role, string exchange)
    {
        // The division names, kept for every page, stay the stand-in's.
        DorneNo.Web.Common.AppState.Divisions ??= await StandIn.Api(await StandIn.SignInAsync("doctor")).GetDivisions();
        // Every call is faked: /authentication answers with the row's role and two possible roles,
        // and any other call gets an access token. The exchange's query then shows the role asked
        // for, and it is empty when the backend gave none.
        var fake = AnswerWith(request => FakeApiHandler.Json(request.RequestUri.AbsolutePath == "/authentication"
            ? JsonSerializer.Serialize(new { Role = role, PossibleRoles = new[] { "TRUSTEDPERSON", "CARE_TEAM" } })
            : JsonSerializer.Serialize(new { AccessToken = "token" })));
        Navigation.NavigateTo(url);

        Context.Render<StartPage>();

        await Until(() => Navigation.Uri == "http://localhost/selectpatient");
        Assert.Equal(exchange, fake.Sent.Single(s => s.Uri.AbsolutePath == "/auth/role-exchange").Uri.Query);
    }
}
