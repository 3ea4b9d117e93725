using Bunit;
using DorneNo.Model.Api;
using DorneNo.Tests.Pages.SignIn;
using DorneNo.Tests.Support;
using Xunit;

namespace DorneNo.Tests.Pages.Patient2;

/// <summary>
/// The sign-in set-up of the page tests, with Jan Peeters, the stand-in's first patient, opened as the current patient.
/// </summary>
[Collection("stand-in")]
public abstract class Patient2PageTest : SignInPageTest
{
    protected const string Jan = "71010100157";
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected Patient2PageTest(StandInFixture standIn) : base(standIn)
    {
    }

    /// <summary>Signs in as the user ("patient" or "doctor") and opens Jan's dossier as the patient list does.</summary>
    protected async Task<IDorneNoApi> OpenJanAsync(string userId)
    {
        var api = await SignInAsync(userId);
        AppState.SetCurrentPatient(await api.GetAlgemeneInfo(Jan));
        return api;
    }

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
