/*
 * Builds repositories over FakeApiHandler.Api(), a Refit client whose answers come from a
 * delegate. The tests check how HttpRepository turns answers into HasError, Content and
 * ErrorMessage, and how ParameterRepository and AuditLogsRepository shape their requests. Requests
 * are read back from the handler's Sent list in the order they were made.
 */
using System.Net;
using System.Web;
using DorneNo.Model;
using DorneNo.Model.Requests;
using DorneNo.Repositories;
using DorneNo.Tests.Support;
using Xunit;

namespace DorneNo.Tests.Repositories;

/// <summary>
/// The rules of HttpRepository and the repositories that choose a call, through a Refit client
/// over a handler that answers in place of the backend.
/// </summary>
public class HttpRepositoryTests
{
    [Fact]
    public async Task SuccessGivesTheContentWithoutError()
    {
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{\"insz\":\"85010112345\",\"voornaam\":\"An\"}"));

        // The JSON answer is deserialised into Content, and HasError stays false.
        var result = await new UserRepository(handler.Api(), null).FetchPatientInfo("85010112345");

        Assert.False(result.HasError);
        Assert.Equal("An", result.Content.Voornaam);
    }

    [Theory]
    [InlineData(HttpStatusCode.NotFound, null, "NotFound")]
    [InlineData(HttpStatusCode.Forbidden, "{\"ErrorCode\":402,\"HttpStatus\":403}", "ExclusionFound")]
    [InlineData(HttpStatusCode.Forbidden, "{\"ErrorCode\":0,\"HttpStatus\":400}", "NoConsent")]
    [InlineData(HttpStatusCode.Unauthorized, "{\"ErrorCode\":0,\"HttpStatus\":500}", "AuthorisationError")]
    [InlineData(HttpStatusCode.NotFound, "<html><body>Not Found</body></html>", "NotFound")]
    public async Task ErrorsBecomeTheMessageOfTheStatusOrOfTheBodysCode(HttpStatusCode status, string body, string message)
    {
        // A null body sends only the status; any other body goes out as JSON with that status.
        var handler = new FakeApiHandler(_ => body == null ? new HttpResponseMessage(status) : FakeApiHandler.Json(body, status));

        // Per the rows, ErrorCode 402 gives ExclusionFound, ErrorCode 0 with HttpStatus 400 gives
        // NoConsent, and with 500 gives AuthorisationError. A 404 without a JSON body, bare or
        // HTML, gives NotFound.
        var result = await new DossierRepository(handler.Api()).FetchDossier("85010112345");

        Assert.True(result.HasError);
        Assert.Equal(message, result.ErrorMessage);
    }

    [Fact]
    public async Task PreconditionFailedGivesTheServersMessage()
    {
        // A 412 answer passes its message field through as ErrorMessage word for word.
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{\"message\":\"Administrator.insz is geen geldig insz\"}", HttpStatusCode.PreconditionFailed));

        var result = await new AdministratorRepository(handler.Api()).AddAdministrator(new AddAdministratorModel { Insz = "1" });

        Assert.True(result.HasError);
        Assert.Equal("Administrator.insz is geen geldig insz", result.ErrorMessage);
    }

    [Fact]
    public async Task ParametersAreFilteredOnlyWithAFromDateAndSendBronnenBeforeRollen()
    {
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{}"));
        var repository = new ParameterRepository(handler.Api());

        // A blank fromDate (a single space) keeps the plain path; a filled one switches to
        // /filter, with ARTS sent as rollen and 3 as bronnen.
        await repository.FetchParameters("85010112345", " ", "ARTS", "3");
        await repository.FetchParameters("85010112345", "20260101", "ARTS", "3");

        var (plain, filtered) = (handler.Sent[0].Uri, handler.Sent[1].Uri);
        Assert.Equal("/patients/85010112345/parameters", plain.AbsolutePath);
        Assert.Equal("/patients/85010112345/parameters/filter", filtered.AbsolutePath);
        var query = HttpUtility.ParseQueryString(filtered.Query);
        Assert.Equal(("20260101", "3", "ARTS"), (query["fromDate"], query["bronnen"], query["rollen"]));
    }

    [Fact]
    public async Task AuditLogsSendTheDatesAndFlagToTheTabsCall()
    {
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{\"hasMore\":false,\"payload\":[]}"));
        var repository = new AuditLogsRepository(handler.Api());

        // Dates go out as year, month and day with no separators, the to-date's 18:00 time is
        // dropped, and the flag is sent as True; the Doctor tab adds the insz to the path.
        await repository.FetchAuditLogs(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31, 18, 0, 0), true, new PaginatedRequest(), AuditTabsEnum.Doctor, "85010112345");
        // With no dates, the flag false and the Admin tab, the path carries no insz and no
        // breakTheGlass parameter is sent.
        await repository.FetchAuditLogs(null, null, false, new PaginatedRequest(), AuditTabsEnum.Admin);

        var doctor = handler.Sent[0].Uri;
        Assert.Equal("/admin/auditlogs/doctor/85010112345", doctor.AbsolutePath);
        var query = HttpUtility.ParseQueryString(doctor.Query);
        Assert.Equal(("20260301", "20260331", "True"), (query["from"], query["to"], query["breakTheGlass"]));
        var admin = handler.Sent[1].Uri;
        Assert.Equal("/admin/auditlogs", admin.AbsolutePath);
        Assert.Null(HttpUtility.ParseQueryString(admin.Query)["breakTheGlass"]);
    }
}
