/*
 * Fetches a page of a patient's observations between two dates, which are passed to the API
 * unchanged as strings. The inherited Call retries connection failures and maps errors into the
 * Result.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using DorneNo.Model.Common;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class ObservatieRepository : HttpRepository, IObservatieRepository
    {
        private readonly IDorneNoApi _api;

        public ObservatieRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<PagedResult<FullObservatie>>> FetchCurrentObservaties(string patientSsin, string fromDate, string toDate)
        {
            return Call(async () =>
            {
                return await _api.GetObservaties(patientSsin, fromDate, toDate);
            });
        }
    }
}
