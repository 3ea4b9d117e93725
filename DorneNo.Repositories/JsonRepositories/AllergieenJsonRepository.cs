/*
 * Serves allergies from one local JSON file for the current, historical and relevant views, and
 * each view returns an already completed Result task. All three read the same file, so current and
 * historical results are identical. The SSIN, paging, security domain and limit arguments have no
 * effect on what is returned.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Common;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories.JsonRepositories;

public class AllergieenJsonRepository : IAllergieenRepository
{
    private const string JsonFilename = "allergieen.json";
    public Task<Result<PagedResult<Allergie>>> FetchCurrentAllergies(string patientSsin, PaginatedRequest paginatedRequest)
    {
        var response = JsonHelper.Read<PagedResult<Allergie>>(JsonFilename);
        return Task.FromResult(new Result<PagedResult<Allergie>> {  Content = response});
    }

    public Task<Result<PagedResult<Allergie>>> FetchHistoricalAllergies(string patientSsin, PaginatedRequest paginatedRequest)
    {
        var response = JsonHelper.Read<PagedResult<Allergie>>(JsonFilename);
        return Task.FromResult(new Result<PagedResult<Allergie>>  {  Content = response});
    }

    public Task<Result<Allergie[]>> FetchRelevantAllergies(string patientSsin, string securityDomain, int limit)
    {
        // Only the Payload items of the paged result are kept, and they are converted to an array
        // to match the relevant-allergies return type.
        var response = JsonHelper.Read<PagedResult<Allergie>>(JsonFilename).Payload.ToArray();
        return Task.FromResult(new Result<Allergie[]>  {  Content = response});
    }
}
