using System.Text.Json;
using Bunit;
using Blazored.Toast;
using DorneNo.Model.Api;
using DorneNo.Tests.Pages.SignIn;
using DorneNo.Tests.Support;
using DorneNo.Web.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Radzen.Blazor;
using Xunit;

namespace DorneNo.Tests.Pages.Patient;

/// <summary>
/// The patient pages opened by the stand-in's patient Jan Peeters, or by its doctor for Jan or Maria Claes, as the
/// patient list opens them; rendered with the dialogs and toasts of MainLayout.
/// </summary>
public abstract class PatientPageTest : SignInPageTest
{
    protected const string Jan = "71010100157";
    protected const string Maria = "48031500236";
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected PatientPageTest(StandInFixture standIn) : base(standIn)
    {
    }

    protected async Task<IDorneNoApi> OpenAsync(string userId, string ssin, string role = null)
    {
        var api = await SignInAsync(userId, role);
        AppState.SetCurrentPatient(await api.GetAlgemeneInfo(ssin));
        await Context.Services.GetRequiredService<IWebDossierService>().FetchDossierOnderdelen(ssin, AppState.CurrentUser.Role);
        return api;
    }

    /// <summary>Answers the app's API calls with the fake instead of the stand-in, for a patient of the given Insz.</summary>
    protected FakeApiHandler Fake(Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        var fake = AnswerWith(answer);
        AppState.SetCurrentUser(new() { Role = "PATIENT" });
        AppState.SetCurrentPatient(new() { Insz = Jan });
        return fake;
    }

    protected IRenderedComponent<IComponent> Render<TPage>() where TPage : IComponent => Context.Render(builder =>
    {
        builder.OpenComponent<RadzenDialog>(0);
        builder.CloseComponent();
        builder.OpenComponent<BlazoredToasts>(1);
        builder.CloseComponent();
        builder.OpenComponent<TPage>(2);
        builder.CloseComponent();
    });

    /// <summary>
    /// One page of the list of items "1".."total" as the backend pages it: the items not fetched before, at most
    /// PageSize of them. Each item fills the fields of every list type.
    /// </summary>
    protected static HttpResponseMessage Page(HttpRequestMessage request, int total)
    {
        var query = QueryHelpers.ParseQuery(request.RequestUri.Query);
        var fetched = query.GetValueOrDefault("PreviouslyFetchedIds").ToString().Split(';', StringSplitOptions.RemoveEmptyEntries);
        var rest = Enumerable.Range(1, total).Select(i => i.ToString()).Except(fetched).ToList();
        var size = int.Parse(query["PageSize"]);
        var items = rest.Take(size).Select(id => new { Id = id, Titel = "Item " + id, ZorgType = "Zorg " + id, ProfielCategorie = "Profiel " + id });
        return FakeApiHandler.Json(JsonSerializer.Serialize(new { HasMore = rest.Count > size, Payload = items }));
    }

    protected static string PageSize(Uri uri) => QueryHelpers.ParseQuery(uri.Query)["PageSize"];

    /// <summary>
    /// Waits until the last graph drawn with a series named key passes the check; a graph is drawn after its render.
    /// </summary>
    protected async Task UntilGraph(string key, Func<Dictionary<string, List<double>>, bool> check)
    {
        bool Drawn() => Context.JSInterop.Invocations["plotGraph"].Select(i => (Dictionary<string, List<double>>)i.Arguments[1])
            .LastOrDefault(d => d.ContainsKey(key)) is { } graph && check(graph);
        for (var waited = 0; waited < Wait.TotalMilliseconds && !Drawn(); waited += 50)
        {
            await Task.Delay(50);
        }
        Assert.True(Drawn(), key + " not drawn as expected");
    }
}
