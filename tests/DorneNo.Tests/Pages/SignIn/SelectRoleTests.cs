/*
 * Checks the SelectRole page's role buttons and the link from the GeenGegevens page back to login.
 */
using Bunit;
using DorneNo.Tests.Support;
using DorneNo.Web.Pages;
using DorneNo.Web.Pages.LoginPage;
using Xunit;

namespace DorneNo.Tests.Pages.SignIn;

public class SelectRoleTests : SignInPageTest
{
    public SelectRoleTests(StandInFixture standIn) : base(standIn)
    {
    }

    [Fact]
    public async Task TheChosenRoleIsExchangedAndTheLoginGoesOnInIt()
    {
        await SignInAsync("multirole");
        var page = Context.Render<SelectRole>();
        Assert.Equal(new[] { "TRUSTEDPERSON", "CARE_TEAM" }, page.FindAll("button").Select(b => b.TextContent));

        // Clicking the second button, CARE_TEAM, exchanges the role: both AppState and the
        // backend, asked with the newly stored token, must report it.
        await page.FindAll("button")[1].ClickAsync(new());

        await Until(() => Navigation.Uri == "http://localhost/selectpatient");
        Assert.Equal("CARE_TEAM", AppState.CurrentUser.Role);
        Assert.Equal("CARE_TEAM", (await StandIn.Api(await Tokens.GetAsync("access_token")).GetAuthentication()).Role);
    }

    [Fact]
    public void GeenGegevensLeadsBackToLogin()
    {
        var page = Context.Render<GeenGegevens>();

        Assert.NotNull(page.Find("a[href=login]"));
    }
}
