/*
 * Searches and lists patients through two injected API clients: the main API for full patient
 * records and a second client for MijnTvp patients. Every method forwards its arguments unchanged
 * and lets the inherited Call helper turn the API response into a Result.
 */
using System.Threading.Tasks;
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using DorneNo.Model.MijnTvp;
using DorneNo.Model.Requests;

namespace DorneNo.Repositories;

public class PatientRepository : HttpRepository, IPatientRepository
{
    private readonly IDorneNoApi _api;
    private readonly IMijnTvpApi _mijnTvpApi;

    public PatientRepository(IDorneNoApi api, IMijnTvpApi mijnTvpApi)
    {
        _api = api;
        _mijnTvpApi = mijnTvpApi;
    }
    public Task<Result<FullPatient[]>> SearchPatients(string searchQuery)
    {
        return Call(async () =>
        {
            return await _api.SearchPatients(searchQuery);
        });
    }

    public Task<Result<PagedResult<FullPatient>>> PatientsList(bool outCare, PaginatedRequest request)
    {
        return Call(async () =>
        {
            // outCare and the paging request are passed unchanged to the main API, which returns a
            // paged set rather than a plain array.
            return await _api.PatientsList(outCare, request);
        });
    }

    public Task<Result<MijnTvpPatient[]>> SearchMijnTvpPatients(string searchQuery)
    {
        return Call(async () =>
        {
            // MijnTvp searches go to the second client and return MijnTvpPatient items, not
            // FullPatient.
            return await _mijnTvpApi.SearchPatients(searchQuery);
        });
    }

    public Task<Result<MijnTvpPatient[]>> FetchAllMijnTvpPatients()
    {
        // Follows the same pattern as the other methods, written as an expression lambda.
        return Call(async () => await _mijnTvpApi.GetAllPatients());
    }
}
