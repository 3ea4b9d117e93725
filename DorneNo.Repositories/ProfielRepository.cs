/*
 * Fetches a patient's paged Katz and Weckx profiles through the injected API client, wrapped by
 * the inherited Call helper.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class ProfielRepository : HttpRepository, IProfielRepository
{
    private readonly IDorneNoApi _api;

    public ProfielRepository(IDorneNoApi api)
    {
        _api = api;
    }
    public Task<Result<PagedResult<FullProfiel>>> FetchKatzAndWeckx(string patientSsin, PaginatedRequest paginatedRequest)
    {
        return Call(async () =>
        {
            // "datumEinde" is a fixed field name sent to the API with the paging request on every
            // call; callers cannot change it.
            return await _api.GetProfielen(patientSsin, "datumEinde", paginatedRequest);
        });
    }
}
