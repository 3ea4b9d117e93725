/*
 * Exercises one rule of each service by pairing the real service and repository with a Refit
 * client over FakeApiHandler. Each test decides the reply per request, calls the service, then
 * checks either the result or what the handler recorded in Sent. No server runs, so every status
 * and body comes from the lambdas given here.
 */
using System.Net;
using System.Web;
using DorneNo.Model;
using DorneNo.Repositories;
using DorneNo.Services;
using DorneNo.Tests.Support;
using Xunit;

namespace DorneNo.Tests.Services;

/// <summary>
/// The service rules, each once, through the real repositories over a Refit client.
/// </summary>
public class ServiceRulesTests
{
    [Fact]
    public async Task ErrorResultIsThrownWithItsMessage()
    {
        // An empty 401 reply must reach the caller as a ServiceException carrying
        // NoTherapeuticRelation, so the translation of that status happens between repository and
        // service.
        var handler = new FakeApiHandler(_ => new HttpResponseMessage(HttpStatusCode.Unauthorized));
        var service = new DossierService(new DossierRepository(handler.Api()));

        var exception = await Assert.ThrowsAsync<ServiceException>(() => service.FetchDossierOnderdelen("123", "ARTS"));

        Assert.Equal("NoTherapeuticRelation", exception.Message);
    }

    [Fact]
    public async Task BoolResultIsTrueOnlyWithoutError()
    {
        // Only a path ending in /bestaat gets 204, and everything else gets 404. A failed removal
        // must come back as false rather than as an exception.
        var handler = new FakeApiHandler(request => new HttpResponseMessage(
            request.RequestUri.AbsolutePath.EndsWith("/bestaat") ? HttpStatusCode.NoContent : HttpStatusCode.NotFound));
        var service = new OrganisatieService(new OrganisatieRepository(handler.Api()));

        Assert.True(await service.RemoveOrganisatie("bestaat"));
        Assert.False(await service.RemoveOrganisatie("weg"));
    }

    [Fact]
    public async Task LoadMoreSendsCountAndIdsToTheChosenList()
    {
        // The same reply is given whatever is asked, so only the query string tells which list was
        // chosen.
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{\"hasMore\":true,\"payload\":[{\"id\":\"c\"}]}"));
        var service = new AllergieenService(new AllergieenRepository(handler.Api()));

        var page = await service.LoadMore("123", 2, "a;b;", onlyCurrent: false);

        var query = HttpUtility.ParseQueryString(handler.Sent.Single().Uri.Query);
        // Passing onlyCurrent false selects status HISTORIEK. The count 2 goes out as PageSize,
        // and the id list "a;b;" is sent unchanged as PreviouslyFetchedIds.
        Assert.Equal(("HISTORIEK", "2", "a;b;"), (query["status"], query["PageSize"], query["PreviouslyFetchedIds"]));
        Assert.True(page.HasMore);
        Assert.Equal("c", page.Payload.Single().Id);
    }

    [Fact]
    public async Task AddOrEditAddsUnderTheNewIdAndEditsUnderTheItemsId()
    {
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{}"));
        var service = new OrganisatieService(new OrganisatieRepository(handler.Api()));
        var organisatie = new ToegelatenOrganisatie { Naam = "Nieuw" };

        // The first call has an id, so it POSTs with "DIV-abc" in the body and stores that id on
        // the object. The second call, with "", then edits by PUT under organisatie.Id, which only
        // holds DIV-abc because the add ran first.
        await service.AddOrEditToegelatenOrganisatie(organisatie, "DIV-abc");
        await service.AddOrEditToegelatenOrganisatie(organisatie, "");

        Assert.Equal("DIV-abc", organisatie.Id);
        Assert.Equal(HttpMethod.Post, handler.Sent[0].Method);
        Assert.Contains("\"DIV-abc\"", handler.Sent[0].Body);
        Assert.Equal((HttpMethod.Put, "/admin/organisaties/DIV-abc"), (handler.Sent[1].Method, handler.Sent[1].Uri.AbsolutePath));
    }

    [Fact]
    public async Task ParameterFiltersReachTheApiUnderTheirOwnNames()
    {
        var handler = new FakeApiHandler(_ => FakeApiHandler.Json("{}"));
        var service = new ParameterService(new ParameterRepository(handler.Api()));

        // The arguments go in the order patient, bronnen, rollen, fromDate, and the leading commas
        // must reach the query unchanged.
        await service.FetchParameter("123", ",b1", ",Arts", "20240101");

        var query = HttpUtility.ParseQueryString(handler.Sent.Single().Uri.Query);
        Assert.Equal(("20240101", ",b1", ",Arts"), (query["fromDate"], query["bronnen"], query["rollen"]));
    }

    [Fact]
    public async Task MissingMedicationSchemaIsFileNotFound()
    {
        // A schema with empty data under /leeg/ and a 404 elsewhere must both surface as
        // FileNotFound, so empty data counts as a missing file.
        var handler = new FakeApiHandler(request => request.RequestUri.AbsolutePath.Contains("/leeg/")
            ? FakeApiHandler.Json("{\"filename\":\"schema.pdf\",\"data\":\"\"}")
            : new HttpResponseMessage(HttpStatusCode.NotFound));
        var service = new MedicatieService(new MedicatieRepository(handler.Api()));

        Assert.Equal("FileNotFound", (await Assert.ThrowsAsync<ServiceException>(() => service.Getbase64File("leeg"))).Message);
        Assert.Equal("FileNotFound", (await Assert.ThrowsAsync<ServiceException>(() => service.Getbase64File("onbekend"))).Message);
    }
}
