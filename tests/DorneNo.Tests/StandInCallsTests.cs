using DorneNo.Model;
using DorneNo.Model.Requests;
using DorneNo.Repositories;
using DorneNo.Tests.Support;
using Xunit;

namespace DorneNo.Tests;

/// <summary>
/// The repository calls no page makes, each through its real repository against the stand-in backend.
/// </summary>
[Collection("stand-in")]
public class StandInCallsTests
{
    /// <summary>
    /// The backend first refuses Maria's record to the multirole user, as the break-the-glass test
    /// checks before requesting access.
    /// </summary>
    private const string Jan = "71010100157";
    private const string Maria = "48031500236";
    private readonly StandInFixture _standIn;

    public StandInCallsTests(StandInFixture standIn)
    {
        _standIn = standIn;
    }

    [Fact]
    public async Task PlanningHoldsTheCareOfTheAskedWeek()
    {
        var planning = new PlanningRepository(_standIn.Api(await _standIn.SignInAsync("patient")));
        // This finds Monday of the current week. Sunday (0) gives (0+6)%7 = 6 days back, Wednesday
        // (3) gives 2, and Monday gives 0.
        var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        var thisWeek = await planning.FetchPlanning(Jan, monday);
        // 154 days is 22 weeks, so this is again a Monday; ZRG-3 is expected only in that week.
        var longAgo = await planning.FetchPlanning(Jan, monday.AddDays(-154));

        Assert.Contains(thisWeek.Content.Zorgen, z => z.Id == "ZRG-1");
        Assert.Contains(thisWeek.Content.Zorgen, z => z.Id == "ZRG-2");
        Assert.DoesNotContain(thisWeek.Content.Zorgen, z => z.Id == "ZRG-3");
        Assert.Equal("ZRG-3", Assert.Single(longAgo.Content.Zorgen).Id);
    }

    [Fact]
    public async Task DocumentsArePagedAndTheirFileDownloads()
    {
        var documenten = new DocumentenRepository(_standIn.Api(await _standIn.SignInAsync("patient")));

        var first = await documenten.FetchDocumenten(Jan, new PaginatedRequest { PageSize = 1 });
        var id = Assert.Single(first.Content.Payload).Id;
        // The first id, ended by ";", is passed as PreviouslyFetchedIds. With one item in each
        // page and HasMore false after the second, the patient is expected to have exactly two
        // documents.
        var second = await documenten.FetchDocumenten(Jan, new PaginatedRequest { PageSize = 1, PreviouslyFetchedIds = id + ";" });
        var bestand = await documenten.DownloadDocument(Jan, id);
        // DownloadFile takes an absolute URL built from BaseUrl. Its content must equal the base64
        // Data from DownloadDocument, whose decoded bytes begin with the PDF header.
        var file = await documenten.DownloadFile($"{_standIn.BaseUrl}/bestanden/{Jan}/{id}");

        Assert.True(first.Content.HasMore);
        Assert.False(second.Content.HasMore);
        Assert.NotEqual(id, Assert.Single(second.Content.Payload).Id);
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(bestand.Content.Data)));
        Assert.Equal(bestand.Content.Data, file.Content);
    }

    [Fact]
    public async Task TabAccessFeedsTheAuditLogsOfPatientAndDoctor()
    {
        // A doctor opens the ALLERGIEEN tab for Jan, and the logs are then read as an
        // administrator of division ANT.
        await _standIn.Api(await _standIn.SignInAsync("doctor")).LogTabbladAccess(Jan, "ALLERGIEEN");
        var logs = new AuditLogsRepository(_standIn.Api(await _standIn.SignInAsync("admin", division: "ANT")));
        var page = new PaginatedRequest { PageSize = 50 };

        var patient = await logs.FetchAuditLogs(DateTime.Today, DateTime.Today, null, page, AuditTabsEnum.Patient, Jan);
        // The doctor tab is filtered by this number with only a from date, and the entry written
        // above must be listed under it.
        var doctor = await logs.FetchAuditLogs(DateTime.Today, null, null, page, AuditTabsEnum.Doctor, "65020200289");
        // Passing true as the third argument asks for break-the-glass entries only, so an ordinary
        // tab access must not appear.
        var brokenGlass = await logs.FetchAuditLogs(null, null, true, page, AuditTabsEnum.Admin);

        Assert.Contains(patient.Content.Payload, l => l.Tab == "ALLERGIEEN" && l.Insz == Jan);
        Assert.Contains(doctor.Content.Payload, l => l.Tab == "ALLERGIEEN");
        Assert.DoesNotContain(brokenGlass.Content.Payload, l => l.Tab == "ALLERGIEEN");
    }

    [Fact]
    public async Task BreakingTheGlassOpensThePatientAndIsListed()
    {
        // The multirole user exchanges its token for the TRUSTEDPERSON role before any call.
        var api = _standIn.Api(await _standIn.SignInAsync("multirole", "TRUSTEDPERSON"));
        var before = await new UserRepository(api, null).FetchPatientInfo(Maria);

        var request = await new BreakTheGlassRepository(api).RequestBreakTheGlass(Maria, "Spoedopname, dossier nodig");
        var after = await new UserRepository(api, null).FetchPatientInfo(Maria);
        var listed = await new BreakTheGlassRepository(_standIn.Api(await _standIn.SignInAsync("admin", division: "ANT")))
            .FetchBreakTheGlass(DateTime.Today, DateTime.Today, new PaginatedRequest { PageSize = 50 });

        // Before the request the record is refused with NoTherapeuticRelation. Afterwards the same
        // user reads it, and the ANT administrator sees the request with its reason.
        Assert.Equal("NoTherapeuticRelation", before.ErrorMessage);
        Assert.False(request.HasError);
        Assert.Equal("Maria", after.Content.Voornaam);
        Assert.Contains(listed.Content.Payload, b => b.Insz == Maria && b.Reason == "Spoedopname, dossier nodig");
    }

    [Fact]
    public async Task DivisionConsumersAndAccessTokensAreAddedAndRemoved()
    {
        // The LIM administrator's token ties everything added here to division LIM, as the
        // consumer's Division shows.
        var tokens = new SecurityTokensRepository(_standIn.Api(await _standIn.SignInAsync("admins", division: "LIM")));

        await tokens.AddDivisionConsumer(new DivisionConsumer { Naam = "Apotheeknetwerk" });
        // The added consumer is read back from the list, so it must be the only consumer the
        // division has.
        var consumer = Assert.Single((await tokens.FetchAllDivisionConsumers(new PaginatedRequest())).Content.Payload);
        var added = await tokens.AddAccessToken(consumer);
        var listed = await tokens.FetchAllAccessTokens();
        // The token is removed before its consumer, and both lists must then be empty.
        await tokens.RemoveAccessToken(added.Content.Id);
        await tokens.RemoveDivisionConsumer(consumer.Id);

        Assert.Equal(("Apotheeknetwerk", "LIM"), (consumer.Naam, consumer.Division));
        Assert.Equal(added.Content.Token, Assert.Single(listed.Content).Token);
        Assert.Empty((await tokens.FetchAllAccessTokens()).Content);
        Assert.Empty((await tokens.FetchAllDivisionConsumers(new PaginatedRequest())).Content.Payload);
    }

    [Fact]
    public async Task MijnTvpPatientsAreSearchedAndListed()
    {
        var token = await _standIn.SignInAsync("doctor");
        // The same token is used for both clients; the MijnTvp client's base path is /mijntvp/.
        var patients = new PatientRepository(_standIn.Api(token), _standIn.MijnTvpApi(token));

        var found = await patients.SearchMijnTvpPatients("willems");
        var all = await patients.FetchAllMijnTvpPatients();

        // Searching "willems" must match one patient out of the three in the full list.
        Assert.Equal("59060600361", Assert.Single(found.Content).Insz);
        Assert.Equal(3, all.Content.Length);
    }
}
