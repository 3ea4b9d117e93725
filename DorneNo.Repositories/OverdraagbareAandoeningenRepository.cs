/*
 * Fetches a patient's transmittable diseases, current or historical, through the injected API
 * client, with each call wrapped by the inherited Call helper. Both methods use the same endpoint
 * and differ only in the fixed status string they pass.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class OverdraagbareAandoeningenRepository : HttpRepository, IOverdraagbareAandoeningenRepository
{
    private readonly IDorneNoApi _api;

    public OverdraagbareAandoeningenRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<PagedResult<Aandoening>>> FetchCurrentTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest)
    {
        return Call(async () =>
        {
            // "ACTUEEL" selects the current list, while the historical method passes "HISTORIEK"
            // to the same call.
            return await _api.GetTransmittableDiseases(patientSsin, "ACTUEEL", paginatedRequest);
        });
    }

    public Task<Result<PagedResult<Aandoening>>> FetchHistoricalTransmittableDiseases(string patientSsin, PaginatedRequest paginatedRequest)
    {
        return Call(async () =>
        {
            return await _api.GetTransmittableDiseases(patientSsin, "HISTORIEK", paginatedRequest);
        });
    }
}
