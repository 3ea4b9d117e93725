/*
 * Fetches the department contact overview for a patient SSIN. The inherited Call retries
 * connection failures and turns API errors into Result error messages rather than exceptions.
 */
using DorneNo.Model;
using DorneNo.Model.Api;
using System.Threading.Tasks;

namespace DorneNo.Repositories
{
    public class DepartementRepository : HttpRepository, IDepartementRepository
    {
        private readonly IDorneNoApi _api;

        public DepartementRepository(IDorneNoApi api)
        {
            _api = api;
        }

        public Task<Result<DepartementOverview>> FetchDepartementContact(string patientSsin)
        {
            return Call(async () =>
            {
                return await _api.GetDepartementContact(patientSsin);
            });
        }
    }
}
