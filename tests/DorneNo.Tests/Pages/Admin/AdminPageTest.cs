using Blazored.Toast;
using Bunit;
using DorneNo.Model.Api;
using DorneNo.Tests.Pages.SignIn;
using DorneNo.Tests.Support;
using Microsoft.AspNetCore.Components;

namespace DorneNo.Tests.Pages.Admin;

/// <summary>
/// The admin pages as an administrator of the stand-in opens them after choosing a division; rendered with the
/// toasts of MainLayout.
/// </summary>
public abstract class AdminPageTest : SignInPageTest
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected AdminPageTest(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>Signs in as the administrator in the division and fills the token store and AppState as Divisie does.</summary>
    protected async Task<IDorneNoApi> SignInAsAdminAsync(string userId, string division)
    {
        var token = await StandIn.SignInAsync(userId, division: division);
        await Tokens.SetAsync("access_token", token);
        var api = StandIn.Api(token);
        DorneNo.Web.Common.AppState.Divisions = await api.GetDivisions();
        AppState.SetCurrentAdminUser(await api.GetAuthenticationAdmin());
        AppState.SetCurrentDivision(DorneNo.Web.Common.AppState.Divisions.First(d => d.Name == division));
        return api;
    }

    protected IRenderedComponent<IComponent> Render<TPage>() where TPage : IComponent => Context.Render(builder =>
    {
        builder.OpenComponent<BlazoredToasts>(0);
        builder.CloseComponent();
        builder.OpenComponent<TPage>(1);
        builder.CloseComponent();
    });
}
