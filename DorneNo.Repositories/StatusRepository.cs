/*
 * Fetches a patient's paged statuses through the injected API client, wrapped by the inherited
 * Call helper.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class StatusRepository : HttpRepository, IStatusRepository
{
    private readonly IDorneNoApi _api;

    public StatusRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<PagedResult<FullStatus>>> FetchStatussen(string patientSsin, PaginatedRequest paginatedRequest)
    {
        return Call(async () =>
        {
            // "datumBegin" is a fixed field name sent with every request, unlike the profiles
            // call, which passes "datumEinde".
            return await _api.GetStatussen(patientSsin, "datumBegin", paginatedRequest);
        });
    }
}
