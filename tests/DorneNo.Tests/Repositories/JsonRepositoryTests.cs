/*
 * Checks that each file-backed JSON repository call returns data. Every call is awaited in turn
 * and only the member that carries its data is kept. All of them are then checked together, so a
 * single Assert.All failure names each empty entry.
 */
using System.Collections;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;
using DorneNo.Repositories.JsonRepositories;
using Xunit;

namespace DorneNo.Tests.Repositories;

/// <summary>
/// One xUnit fact covers all the JSON repositories, so adding a new file-reading method only means
/// adding one more line to the array.
/// </summary>
public class JsonRepositoryTests
{
    /// <summary>
    /// Every JSON repository method that reads a sample file answers with that file's data.
    /// </summary>
    [Fact]
    public async Task EveryFileReadingMethodReturnsItsBundledData()
    {
        // The same patient number goes to every call, and the assertion only asks that data comes
        // back, not that it belongs to this number.
        const string ssin = "85010112345";
        // A default PaginatedRequest, with no page size or previously fetched ids set, is shared
        // by every paged method.
        var page = new PaginatedRequest();
        // The array is typed as object so that strings such as Id, Titel, Role, Insz and Ssin can
        // sit next to collections. Each element is awaited before the next call starts.
        var contents = new object[]
        {
            (await new AdresPatientJsonRepository().FetchAddressesPatient(ssin)).Content,
            (await new AllergieenJsonRepository().FetchCurrentAllergies(ssin, page)).Content.Payload,
            (await new AllergieenJsonRepository().FetchHistoricalAllergies(ssin, page)).Content.Payload,
            (await new AllergieenJsonRepository().FetchRelevantAllergies(ssin, "ZORG", 10)).Content,
            (await new ContactPersonenJsonRepository().FetchContactPersonen(ssin)).Content.ContactsForMainDivision.Contacten,
            (await new DepartementJsonRepository().FetchDepartementContact(ssin)).Content.DepartmentForMainDivision.DepartementContacts,
            (await new DocumentenJsonRepository().FetchDocumenten(ssin, page)).Content.Payload,
            (await new DocumentenJsonRepository().DownloadDocument(ssin, "1")).Content.Id,
            (await new DossierJsonRepository().FetchDossier(ssin)).Content.DossierForMainDivision.VoorgeschrevenZorgen,
            (await new DossierJsonRepository().FetchDossierOnderdelen(ssin, "PATIENT")).Content,
            (await new ExterneHulpverlenerJsonRepository().FetchExterneHulpverleners(ssin)).Content.ExternalRescuersForMainDivision.ExternalRescuers,
            (await new MedicatieJsonRepository().FetchMedicatie(ssin)).Content.MedicationForMainDivision.InBeheerMedicatiePerGroep,
            (await new ObservatieJsonRepository().FetchCurrentObservaties(ssin, null, null)).Content.Payload,
            (await new OverdraagbareAandoeningenJsonRepository().FetchCurrentTransmittableDiseases(ssin, page)).Content.Payload,
            (await new OverdraagbareAandoeningenJsonRepository().FetchHistoricalTransmittableDiseases(ssin, page)).Content.Payload,
            (await new ParameterJsonRepository().FetchParameters(ssin, null, null, null)).Content.Parameters,
            (await new PlanningJsonRepository().FetchPlanning(ssin, DateTime.Today)).Content.Zorgen,
            (await new ProfielJsonRepository().FetchKatzAndWeckx(ssin, page)).Content.Payload,
            (await new StatusJsonRepository().FetchStatussen(ssin, page)).Content.Payload,
            (await new UserJsonRepository().FetchUserConsumer()).Content.Role,
            (await new UserJsonRepository().FetchPatientInfo(ssin)).Content.Insz,
            (await new UserJsonRepository().GetPatientSsin("1")).Content.Ssin,
            (await new ZorgJsonRepository().FetchCurrentZorgen(ssin, page)).Content.Payload,
            (await new ZorgJsonRepository().FetchZorgHistoriek(ssin, page)).Content.Payload,
            (await new ZorgJsonRepository().FetchWondzorgDossier(ssin, TypeZorgDossier.Wondzorg, "1")).Content.Titel,
        };

        // A string must be non-empty, and anything else is cast to IEnumerable and must hold at
        // least one item. For example, a Payload with one allergy passes, while "" or an empty
        // array fails. A null element or a non-enumerable value throws inside the lambda, which
        // also fails the assertion.
        Assert.All(contents, content => Assert.True(content is string text ? text.Length > 0 : ((IEnumerable)content).Cast<object>().Any()));
    }
}
